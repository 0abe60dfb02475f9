/*
 * Drives the game through Game.SetUp and Game.Command, the path that standard input takes, and
 * checks scene state after each step. Play gives each test a fresh tree, because xUnit builds a
 * new instance for each fact. It also offers shortcuts to named nodes and helpers that turn moves,
 * waits and glove picks into typed commands. Both test classes mostly play through commands, and
 * they set fields or call garden, flower and label methods directly where a state would take long
 * to reach.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game as the start joins it, driven by the start's own typed commands.
public abstract class Play
{
	protected readonly SceneTree tree = Game.SetUp();
	protected Node Main => tree.Root.GetNode<Node>("Main");
	protected Garden Garden => Get<Garden>("Garden");
	protected Hand Hand => Get<Hand>("Hand");
	protected Glove Glove => Get<Glove>("Glove");
	/// <summary>
	/// The cell is read on every call, so this follows whatever sits at [4, 3] rather than one
	/// fixed flower; tests copy it into a local before selling or moving that rose.
	/// </summary>
	protected Flower Rose => Garden.flowers[4, 3];

	protected T Get<T>(string path) where T : class => Main.GetNode<T>(path);

	protected void Do(params string[] lines)
	{
		// Every command must print nothing, so an unreadable command fails the test instead of
		// being skipped.
		foreach (var line in lines) Assert.Equal("", Game.Command(tree, line));
	}

	// Plays frame by frame until done, for at most the given seconds.
	protected void Until(Func<bool> done, double seconds)
	{
		// Each wait 0 is one frame, so a 30 s limit allows 1800 frames; done is checked before
		// every frame, and no frame runs if it already holds.
		for (int frame = 0; frame < seconds * 60 && !done(); frame++) Do("wait 0");
	}

	/// <summary>
	/// Invariant formatting matches Command's invariant parse, so 12.5 is never written as 12,5.
	/// </summary>
	protected void MoveTo(Vector2 at) => Do(FormattableString.Invariant($"move {at.X} {at.Y}"));

	protected IEnumerable<Flower> Flowers(string group) => Garden.flowers.Cast<Flower>().Where(f => f != null && f.IsInGroup(group));

	protected Flower SpawnWeed(int x, int y)
	{
		Garden.Spawn(new Vector2I(x, y), 0);
		return Garden.flowers[x, y];
	}

	// Takes the glove and picks up the flower under (x, y).
	protected void Pick(Vector2 at)
	{
		// A second click on the slot would put the glove away, as PanelSlotsTakeAndPutAwayTools
		// shows, so the slot is clicked only when the glove is not active.
		if (!Glove.activated) Do("move 150 590", "click");
		MoveTo(at);
		Do("wait 0.1", "click");
	}

	protected static string Texture(Flower flower) => flower.GetNode<Sprite2D>("FlowerSprite").Texture.ResourceName;
	protected static bool AsksWater(Flower flower) => flower.GetNode<Sprite2D>("NeedWaterSprite").Visible;
	protected static double TimeLeft(Node node, string timer) => node.GetNode<Timer>(timer).TimeLeft;
}

public class Jobs : Play
{
	[Fact]
	public void ClockCountsDownFromThreeMinutesWithOneRose()
	{
		Assert.Equal("Time 3:00", Get<Label>("TimeLabel").Text);
		Assert.Equal(new[] { Rose }, Flowers("Rose"));
		Do("wait 1");
		Assert.Equal("Time 2:58", Get<Label>("TimeLabel").Text);
	}

	[Fact]
	public void RosesAndDandelionsGrowOnTheirTimers()
	{
		// 4.9 s and 3.1 s come to 8 s plus two extra frames: the 5 s dandelion timer has fired
		// once and the 8 s rose timer once, adding a second rose to the first.
		Do("wait 4.9");
		Assert.Empty(Flowers("Weed"));
		Do("wait 3.1");
		Assert.Single(Flowers("Weed"));
		Assert.Equal(2, Flowers("Rose").Count());
		Assert.All(Flowers("Rose"), r => Assert.InRange(r.pos.X, 2, 6));
		Assert.All(Flowers("Rose"), r => Assert.InRange(r.pos.Y, 1, 5));
	}

	[Fact]
	public void FlowersStepThroughStagesAndRosesStopToAskForWater()
	{
		var weed = SpawnWeed(0, 0);
		Assert.Equal("dandelion-0", Texture(weed));
		Do("wait 3.3");
		Assert.Equal("dandelion-1", Texture(weed));
		Do("wait 1.7");
		Assert.Equal("dandelion-2", Texture(weed));
		Assert.False(AsksWater(weed));

		Do("wait 2.4");
		Assert.True(AsksWater(Rose));
		var growth = Rose.growth;
		Do("wait 1");
		Assert.Equal(growth, Rose.growth);
		Assert.Equal("rose-0", Texture(Rose));
	}

	[Fact]
	public void PanelSlotsTakeAndPutAwayTools()
	{
		var can = Get<WateringCan>("WateringCan");
		Do("move 150 590", "click");
		Assert.Same(Glove, Hand.handUtility);
		Assert.True(Glove.activated);
		Do("click");
		Assert.Null(Hand.handUtility);
		Assert.False(Glove.activated);
		Do("click", "move 300 590", "click");
		Assert.Same(can, Hand.handUtility);
		Assert.False(Glove.activated);
		Do("right");
		Assert.Null(Hand.handUtility);
		Assert.False(can.activated);
	}

	[Fact]
	public void GloveBinsWeedsSellsGrownRosesAndRightClickSendsBack()
	{
		var weed = SpawnWeed(0, 0);
		Pick(weed.GlobalPosition);
		Do("move 800 350", "wait 0.5", "click", "wait 0");
		Assert.False(GodotObject.IsInstanceValid(weed));
		Assert.Null(Garden.flowers[0, 0]);

		var rose = Rose;
		// Growth 16 makes the rose count as grown; the shop sells it for one point, while an
		// ungrown rose cannot be picked, as the Rules test shows.
		rose.growth = 16;
		MoveTo(rose.GlobalPosition);
		Do("wait 0.1", "click", "move 800 150", "wait 0.5", "click", "wait 0");
		Assert.False(GodotObject.IsInstanceValid(rose));
		Assert.Equal(1, Garden.score);
		Assert.Equal("Score   1$", Get<Label>("ScoreLabel").Text);

		weed = SpawnWeed(1, 1);
		var cell = weed.GlobalPosition;
		Pick(cell);
		// Right click sends the weed back; its growth holds while it flies, and within a second it
		// is back in its cell.
		Do("move 400 400", "wait 0.5", "right");
		var growth = weed.growth;
		Assert.True(weed.returning);
		Do("wait 0.5");
		Assert.Equal(growth, weed.growth);
		Do("wait 0.5");
		Assert.Equal(cell, weed.GlobalPosition);
		Assert.False(weed.returning || weed.takenByGlove);
	}

	[Fact]
	public void WateringCanPoursUntilDoneAndBreaksWhenTheMouseLeaves()
	{
		Rose.growth = 7.25;
		Do("wait 0.1", "move 300 590", "click");
		MoveTo(Rose.GlobalPosition);
		Do("wait 0.5");
		Assert.NotEmpty(Main.GetChildren().OfType<Droplet>());
		Do("move 500 500");
		Assert.Equal(0, TimeLeft(Get<Node>("WateringCan"), "WateringTimer"));
		Do("wait 1.5");
		Assert.True(Rose.needWater);

		MoveTo(Rose.GlobalPosition);
		Do("wait 1.6");
		Assert.False(AsksWater(Rose));
		Assert.Equal(1, Rose.watered);
		var growth = Rose.growth;
		Do("wait 0.1");
		Assert.True(Rose.growth > growth);
	}

	[Fact]
	public void SprayKillsAnInsectOnTheThirdHit()
	{
		// Far enough from the kill screens that three knockbacks keep it on screen.
		Insect Middle() => Main.GetChildren().OfType<Insect>().FirstOrDefault(i => i.Position.X is > 450 and < 700);
		Do("move 450 590", "click");
		Until(() => Middle() != null, 30);
		var insect = Middle();
		MoveTo(insect.GlobalPosition);
		Do("press");
		var hits = new List<int>();
		for (int frame = 0; frame < 50; frame++)
		{
			MoveTo(insect.GlobalPosition);
			// With 3 as the value for an empty list, a health still at 3 adds nothing: a run 3, 3,
			// 2, 2, 1, 0 records 2, 1, 0.
			if (hits.LastOrDefault(3) != insect.health) hits.Add(insect.health);
		}
		Assert.Equal(new[] { 2, 1, 0 }, hits);
		Do("wait 0.5");
		Assert.InRange(insect.Scale.X, 0.1f, 0.9f);
		Do("wait 0.6");
		Assert.False(GodotObject.IsInstanceValid(insect));
	}

	[Fact]
	public void InsectsComeInWavesAndEatRosesThenRunToAKillScreen()
	{
		var waves = new List<List<Insect>>();
		var manager = Get<WaveManager>("WaveManager");
		manager.GetNode<Timer>("WaveSpawnTimer").Timeout += () => waves.Add(new List<Insect>());
		// This handler is added after SetUp's spawners.Spawn, and a multicast event calls handlers
		// in the order they were added, so the new insect is already Main's last child.
		manager.SpawnInsect += direction =>
		{
			var insect = Main.GetChildren().OfType<Insect>().Last();
			Assert.Equal(direction, insect.direction);
			Assert.Equal(direction ? -40 : 1192, insect.Position.X, 0.1f);
			waves.Last().Add(insect);
		};

		// A rose put in the cell of the first insect to walk into the garden.
		Insect eater = null;
		var cell = new Vector2I();
		for (int frame = 0; frame < 1200 && eater == null; frame++)
		{
			Do("wait 0");
			eater = Main.GetChildren().OfType<Insect>().FirstOrDefault(i => i.Position.X is > 0 and < 576);
			// Cells are 64 px, so an insect at (200, 130) is in cell (3, 2); 576 is the right edge
			// of the nine columns.
			cell = eater == null ? cell : new Vector2I((int)eater.Position.X / 64, (int)eater.Position.Y / 64);
			// An occupied cell is passed over, so Spawn below always gets an empty one.
			if (eater != null && Garden.flowers[cell.X, cell.Y] != null) eater = null;
		}
		Garden.Spawn(cell, 1);
		var rose = Garden.flowers[cell.X, cell.Y];
		double before = 0;
		for (int frame = 0; frame < 200 && GodotObject.IsInstanceValid(rose); frame++)
		{
			before = Garden.timeLeft;
			Do("wait 0");
		}
		// before holds the time left one frame before the rose vanished, so eating cost 5 s on top
		// of that frame's tick; 170 would become 165 less one frame.
		Assert.Equal(before - 5 - SceneTree.FrameTime, Garden.timeLeft, 6);

		var last = eater.GlobalPosition;
		Until(() =>
		{
			if (!GodotObject.IsInstanceValid(eater)) return true;
			last = eater.GlobalPosition;
			return false;
		}, 20);
		Assert.False(GodotObject.IsInstanceValid(eater));
		// The bounds are the kill-screen centres moved in by their 230 radius and the body's 20:
		// -440 + 230 + 20 = -190 and 1592 - 230 - 20 = 1342.
		Assert.True(last.X < -190 || last.X > 1342);

		Until(() => waves.Count > 1, 30);
		Assert.InRange(waves[0].Count, 4, 6);
	}

	[Fact]
	public void GameOverClearsTheGardenKeepsTheScoreAndFadesInTheLabel()
	{
		SpawnWeed(0, 0);
		Garden.timeLeft = 0.5;
		Do("wait 0.6");
		var label = Get<Label>("GameOverLabel");
		Assert.True(Garden.gameOver && label.Visible);
		// Both grow timers stand stopped, so their times left add up to 0.
		Assert.Equal(0, TimeLeft(Garden, "GrowRoseTimer") + TimeLeft(Garden, "DandelionGrowTimer"));
		Do("wait 0");
		Assert.All(Garden.flowers.Cast<Flower>(), Assert.Null);
		Assert.Equal("Score   0$", Get<Label>("ScoreLabel").Text);
		Assert.Equal("Time 0:00", Get<Label>("TimeLabel").Text);
		Assert.InRange(label.Modulate.A, 0.01f, 0.5f);
		Do("wait 3");
		Assert.Equal(1, label.Modulate.A);
	}
}

public class Rules : Play
{
	[Fact]
	public void LabelsFormatTimeAndScore()
	{
		var time = Get<TimeLabel>("TimeLabel");
		time.SetTime(125.7);
		// 125.7 s is 2 min 5.7 s and shows 2:05, so the fraction is dropped; 600 s shows the
		// minutes as 10 without a cap.
		Assert.Equal("Time 2:05", time.Text);
		time.SetTime(600);
		Assert.Equal("Time 10:00", time.Text);
		var score = Get<ScoreLabel>("ScoreLabel");
		score.SetText(7);
		Assert.Equal("Score   7$", score.Text);
		score.SetText(12);
		// 7 gets three spaces after Score, 12 only one.
		Assert.Equal("Score 12$", score.Text);
	}

	[Fact]
	public void MoreThanTenDandelionsStopRosesUntilTheCountDropsButNotAfterGameOver()
	{
		for (int x = 0; x < 9; x++)
			for (int y = 0; y < 7; y++)
				if (Garden.flowers[x, y] == null) SpawnWeed(x, y);
		Do("wait 8.1");
		Assert.Equal((0, 0), (Garden.dandelionNumber, Garden.roseNumber));
		// A recount with 12 stops the rose timer, and the next one starts it again at its full 8
		// s; with gameOver set, it stays stopped.
		Garden.dandelionNumber = 12;
		Garden.Recount(false);
		Assert.Equal(0, TimeLeft(Garden, "GrowRoseTimer"));
		Garden.Recount(false);
		Assert.Equal(8, TimeLeft(Garden, "GrowRoseTimer"));
		Garden.dandelionNumber = 12;
		Garden.Recount(false);
		Garden.gameOver = true;
		Garden.Recount(false);
		Assert.Equal(0, TimeLeft(Garden, "GrowRoseTimer"));
	}

	[Fact]
	public void GloveKeepsUngrownRosesWeedsAtTheShopAndRosesAtTheBin()
	{
		var weed = SpawnWeed(0, 0);
		Pick(Rose.GlobalPosition);
		Assert.False(Glove.isPlantTaken);

		Pick(weed.GlobalPosition);
		Do("move 800 150", "wait 0.5", "click");
		Assert.Same(weed, Glove.plantTaken);

		// Sends the refused weed back, so the glove is free to pick the grown rose.
		Do("right");
		Rose.growth = 16;
		Pick(Rose.GlobalPosition);
		Do("move 800 350", "wait 0.5", "click");
		Assert.Same(Rose, Glove.plantTaken);
		Assert.Equal(0, Garden.score);
	}

	[Fact]
	public void WateringCountsOnlyAFlowerThatAsked()
	{
		Rose.Watered();
		Assert.Equal(0, Rose.watered);
		Rose.AskWater();
		Rose.Watered();
		Assert.Equal(1, Rose.watered);
	}

	[Fact]
	public void AFlowerFlyingBackIsNotEaten()
	{
		var rose = Rose;
		rose.growth = 16;
		Pick(rose.GlobalPosition);
		Do("move 288 480", "wait 0.5");
		Get<InsectSpawners>("InsectSpawners").Spawn(true);
		var insect = Main.GetChildren().OfType<Insect>().Single();
		Do("right");
		// The insect is put right on the returning rose, yet its eating timer never starts.
		insect.Position = rose.GlobalPosition;
		Do("wait 0.1");
		Assert.Equal(0, TimeLeft(insect, "EatingTimer"));
	}

	[Fact]
	public void AnInsectThatLostItsTargetGoesForTheNearestRoseInView()
	{
		var target = Rose;
		Get<InsectSpawners>("InsectSpawners").Spawn(true);
		var insect = Main.GetChildren().OfType<Insect>().Single();
		// With 64 px cells the insect sits in cell (4, 5), about 131 px from the rose spawned at
		// (2, 5) and 194 px from the one at (7, 5), so both are inside its 200 px view.
		insect.Position = new Vector2(288, 324);
		insect.Rotation = 0;
		Do("wait 0");
		Garden.Spawn(new Vector2I(2, 5), 1);
		Garden.Spawn(new Vector2I(7, 5), 1);
		var (near, far) = (Garden.flowers[2, 5], Garden.flowers[7, 5]);
		// Removing the insect's target makes it choose between the two new roses.
		target.LeaveGarden();
		Until(() => !GodotObject.IsInstanceValid(near) || !GodotObject.IsInstanceValid(far), 5);
		Assert.False(GodotObject.IsInstanceValid(near));
		Assert.True(GodotObject.IsInstanceValid(far));
	}
}
