/*
 * Runs a timed flower-garden round on a tile map by spawning rose and dandelion Flower scenes into
 * a grid of cells. Each flower's signals are wired to scoring, time penalties, recounting and the
 * hand. Roses grow only inside an inner square, while dandelions can grow anywhere. Recount halts
 * or restarts the GrowRoseTimer node depending on the dandelion count. The clock drops every
 * frame, and when it runs out EndGame stops both timers, sends every flower away and fades in the
 * game-over label.
 */
using Godot;
using System;

public partial class Garden : TileMapLayer
{

	[Signal]
	public delegate void ScoredEventHandler(int score);
	static Random random = new Random();

	public int score = 0;
	public double timeLeft = 180;

	[Export]
	public TimeLabel timeLabel;
	[Export]
	public Label gameOverLabel;
	public bool gameOver = false;

	[Export]
	public PackedScene flower;
	private static int DANDELION = 0;
	private static int ROSE = 1;
	[Export]
	public FlowerSpriteBundle dandelionBundle;
	[Export]
	public FlowerSpriteBundle roseBundle;
	private static int width = 9;
	private static int height = 7;
	/// <summary>
	/// Indexed [x, y] by map cell, and a null entry marks a free cell for the grow methods.
	/// </summary>
	public Flower[,] flowers = new Flower[width, height];

	/// <summary>
	/// These are the inclusive bounds of the rose area, x 2 to 6 and y 1 to 5, which gives at most
	/// 25 cells.
	/// </summary>
	private Vector2I upperCorner = new Vector2I(2, 1);
	private Vector2I lowerCorner = new Vector2I(6, 5);

	public int roseNumber = 0;
	public int dandelionNumber = 0; // Everywhere

	[Export]
	public Hand hand;

	public override void _Ready()
	{
		// One rose starts the round at cell (4, 3), the centre of the rose area.
		Spawn(new Vector2I(4, 3), ROSE);
	}

	public void GrowRose()
	{
		// Grow a flower on a random free location
		Godot.Collections.Array<Vector2I> locs = new Godot.Collections.Array<Vector2I>();
		for (int x = upperCorner.X; x <= lowerCorner.X; x++)
		{
			for (int y = upperCorner.Y; y <= lowerCorner.Y; y++)
			{
				if (flowers[x, y] == null)
				{
					locs.Add(new Vector2I(x, y));
				}
			}
		}

		if (locs.Count > 0)
		{
			roseNumber++;
			// A cell is picked uniformly from the free cells collected above.
			Vector2I loc = locs[random.Next(locs.Count)];
			Spawn(loc, ROSE);
		}
	}

	public void GrowDandelion()
	{
		// Grow a flower on a random free location
		Godot.Collections.Array<Vector2I> locs = new Godot.Collections.Array<Vector2I>();
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				if (flowers[x, y] == null)
				{
					locs.Add(new Vector2I(x, y));
				}
			}
		}

		if (locs.Count > 0)
		{
			dandelionNumber++;
			Vector2I loc = locs[random.Next(locs.Count)];
			Spawn(loc, DANDELION);
		}
	}

	public void Spawn(Vector2I pos, int type)
	{
		// Any type above ROSE becomes a random choice, since Next(2) gives 0 (dandelion) or 1
		// (rose).
		if (type > ROSE)
		{
			type = random.Next(2);
		}
		var newFlower = (Flower)flower.Instantiate();
		flowers[pos.X, pos.Y] = newFlower;
		newFlower.pos = pos;
		newFlower.garden = this;
		newFlower.LeftGarden += Recount;
		if (type == DANDELION)
		{
			newFlower.AddToGroup("Weed");
			newFlower.flowerBundle = dandelionBundle;
		}
		else
		{
			newFlower.AddToGroup("Rose");
			newFlower.flowerBundle = roseBundle;
			// Only roses carry the time-penalty and scoring hooks, so dandelions only affect the
			// counts.
			newFlower.EatenByInsect += Punishment;
			newFlower.Scored += DetectScored;
		}

		AddChild(newFlower);
		newFlower.FlowerLockedOn += hand.FlowerLockedOn;
		newFlower.FlowerLockedOff += hand.FlowerLockedOff;
		// The flower is placed at its cell's centre in global coordinates, and that spot is kept
		// as oldPosition.
		newFlower.GlobalPosition = ToGlobal(MapToLocal(pos));
		newFlower.oldPosition = newFlower.GlobalPosition;
	}

	public void Recount(bool isRose)
	{
		if (isRose)
			roseNumber--;
		else
			dandelionNumber--;
		var growTimer = GetNode<Timer>("GrowRoseTimer");
		// With more than 10 dandelions rose growth halts; otherwise a stopped timer (TimeLeft 0)
		// restarts unless the game is over.
		if (dandelionNumber > 10)
		{
			growTimer.Stop();
		}
		else if (growTimer.TimeLeft == 0 && !gameOver)
		{
			growTimer.Start();
		}
	}

	public void DetectScored()
	{
		if (!gameOver)
		{
			score++;
			EmitSignal(SignalName.Scored, score);
		}
	}

	public void Punishment()
	{
		// Each insect bite on a rose costs 5 seconds.
		timeLeft -= 5;
	}

	public void EndGame()
	{
		gameOver = true;
		GetNode<Timer>("GrowRoseTimer").Stop();
		GetNode<Timer>("DandelionGrowTimer").Stop();
		foreach (var flower in flowers)
		{
			if (flower != null)
			{
				flower.LeaveGarden();
			}
		}
		gameOverLabel.Visible = true;
		var tweenLabel = gameOverLabel.CreateTween();
		tweenLabel.TweenProperty(gameOverLabel, "modulate", new Color(1, 1, 1, 1), 3);
	}

	public override void _Process(double delta)
	{
		timeLeft -= delta;
		// The display is clamped to 0..300, so a negative time shows as 0.
		timeLabel.SetTime(Math.Clamp(timeLeft, 0, 300));
		// The gameOver check makes EndGame run once even though timeLeft keeps falling.
		if (timeLeft < 0 && !gameOver)
		{
			EndGame();
		}
	}
}
