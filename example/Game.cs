// The start: does the engine's part. It builds in code the main scene that the Godot editor would
// hold, with blank placeholder art, puts it into the stand-in's tree and plays it from mouse
// commands typed on standard input, one a line.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Godot;

/// <summary>
/// Main builds the scene with SetUp and feeds each line of standard input to Command; the tests
/// call the same two methods, so they see what a player typing commands would see.
/// </summary>
public static class Game
{
	public static void Main()
	{
		var tree = SetUp();
		string line;
		// ReadLine gives null only at the end of input, which ends the program; Command's text is
		// written as it is, with its own line breaks.
		while ((line = Console.ReadLine()) != null)
			Console.Write(Command(tree, line));
	}

	// The main scene, joined as the editor would join it, in a new tree.
	public static SceneTree SetUp()
	{
		var main = new Node2D { Name = "Main" };
		var hand = new Hand();
		var scoreLabel = new ScoreLabel { Text = "Score   0$" };
		var timeLabel = new TimeLabel { Text = "Time 3:00" };
		// Hidden and with alpha 0, so nothing shows until game over, when the label is faded in
		// from transparent.
		var gameOverLabel = new Label { Text = "Game over", Visible = false, Modulate = new Color(1, 1, 1, 0) };

		// The labels and hand given to the garden here are the same objects added under Main
		// further down, so the garden writes to the labels that Show prints.
		var garden = Add(main, "Garden", new Garden
		{
			TileSet = new TileSet { TileSize = new Vector2I(64, 64) },
			flower = new PackedScene(NewFlower),
			dandelionBundle = Bundle("dandelion"),
			roseBundle = Bundle("rose"),
			timeLabel = timeLabel,
			gameOverLabel = gameOverLabel,
			hand = hand,
		});
		// Both grow timers repeat and start themselves, every 8 s for roses and every 5 s for
		// dandelions.
		Add(garden, "GrowRoseTimer", NewTimer(8, false, true, garden.GrowRose));
		Add(garden, "DandelionGrowTimer", NewTimer(5, false, true, garden.GrowDandelion));
		garden.Scored += scoreLabel.SetText;

		Add(main, "Hand", hand);
		Add(hand, "MouseSprayArea", new Area2D { Radius = 60 });

		// Tools sit at x 150, 300 and 450 on y 590, the points the tests move to before clicking a
		// slot.
		AddTool(main, hand, "Glove", new Glove { handOffset = Vector2.Zero }, 150);
		var can = AddTool(main, hand, "WateringCan", new WateringCan { droplet = new PackedScene(() => new Droplet { Texture = Blank("droplet") }) }, 300);
		Add(can, "DropletSpawn", new Node2D(), 20, -20);
		// One-shot and not autostarted, so it runs only once something starts it, then calls
		// WateringComplete once.
		Add(can, "WateringTimer", NewTimer(WateringCan.time, true, false, can.WateringComplete));
		Add(can, "DropletTimer", NewTimer(0.1, false, true, can.SpawnDroplet));
		Add(can, "AudioPlayer", new AudioStreamPlayer2D());
		// These hand signals reach the can whichever tool is in use; nothing here filters them.
		hand.LockedOnFlower += can.CheckFlower;
		hand.LockedOffFlower += can.WateringBroke;
		var spray = AddTool(main, hand, "Spray", new Spray { sprayDroplet = new PackedScene(() => new SprayDroplet { Texture = Blank("spray-droplet") }) }, 450);
		Add(spray, "DropletSpawn", new Node2D(), 20, -20);
		Add(spray, "AttackTimer", NewTimer(0.25, false, false, spray.Attack));
		Add(spray, "DropletTimer", NewTimer(0.05, false, true, spray.SpawnSprayDroplet));

		var shop = Add(main, "Shop", new Area2D { Radius = 60 }, 800, 150);
		shop.MouseEntered += hand.EnteredShop;
		shop.MouseExited += hand.ExitedShop;
		var bin = Add(main, "GarbageBin", new Area2D { Radius = 60 }, 800, 350);
		bin.MouseEntered += hand.EnteredGarbageBin;
		bin.MouseExited += hand.ExitedGarbageBin;

		Add(main, "ScoreLabel", scoreLabel);
		Add(main, "TimeLabel", timeLabel);
		Add(main, "GameOverLabel", gameOverLabel);

		var waves = Add(main, "WaveManager", new WaveManager());
		var spawners = Add(main, "InsectSpawners", new InsectSpawners { insect = new PackedScene(NewInsect) });
		Add(waves, "SpawnTimer", NewTimer(2, false, false, waves.Spawn));
		Add(waves, "WaveSpawnTimer", NewTimer(5, false, true, waves.InitiateWave));
		waves.SpawnInsect += spawners.Spawn;
		// Each spawner is added at (0, 0), so its points' global x is where insects appear: -40 on
		// the left, 1192 on the right.
		foreach (var (name, x) in new[] { ("LeftSpawner", -40f), ("RightSpawner", 1192f) })
		{
			var spawner = Add(spawners, name, new Spawner());
			Add(spawner, "Point1", new Node2D(), x, 40);
			Add(spawner, "Point2", new Node2D(), x, 430);
		}
		// Beyond the spawners, over the points 300 px past them that insects run to.
		foreach (var (name, x) in new[] { ("LeftKillScreen", -440f), ("RightKillScreen", 1592f) })
			Add(main, name, new Area2D { Radius = 230 }, x, 235).AddToGroup("KillScreen");

		var tree = new SceneTree();
		tree.Root.AddChild(main);
		return tree;
	}

	static Node NewFlower()
	{
		var flower = new Flower { Radius = 28 };
		Add(flower, "NeedWaterSprite", new Sprite2D { Texture = Blank("need-water"), Visible = false });
		Add(flower, "FlowerSprite", new Sprite2D());
		flower.MouseEntered += flower.MouseEnteredFlower;
		flower.MouseExited += flower.MouseExitedFlower;
		return flower;
	}

	/// <summary>
	/// The 20 px body, in group Insect, reports areas coming and going; the 200 px view reports
	/// only arrivals, to SawFlower; the 2 s eating timer is one-shot and never started here.
	/// </summary>
	static Node NewInsect()
	{
		var insect = new Insect();
		Add(insect, "AudioPlayer", new AudioStreamPlayer2D());
		var body = Add(insect, "InsectRadius", new Area2D { Radius = 20 });
		body.AddToGroup("Insect");
		body.AreaEntered += insect.AreaEntered;
		body.AreaExited += insect.AreaExited;
		Add(insect, "ViewRadius", new Area2D { Radius = 200 }).AreaEntered += insect.SawFlower;
		Add(insect, "EatingTimer", NewTimer(2, true, false, insect.AteFlower));
		return insect;
	}

	// A tool, with its panel slot along the bottom edge, starting at that slot.
	static T AddTool<T>(Node main, Hand hand, string name, T tool, float x) where T : HandUtility
	{
		var slot = Add(main, name + "Slot", new Sprite2D { Texture = Blank("slot") }, x, 590);
		var area = Add(slot, "Area", new Area2D { Radius = 40 });
		// The slot's 40 px area passes its input events to the tool, narrowing the long shape
		// index to int.
		area.InputEvent += (viewport, e, shape) => tool.InputEvent(viewport, e, (int)shape);
		tool.panel = slot;
		tool.hand = hand;
		// The texture is named after the tool, so WateringCan gives wateringcan.
		tool.Texture = Blank(name.ToLowerInvariant());
		// Returned so that callers can hang timers and spawn points on the tool, which starts on
		// its slot.
		return Add(main, name, tool, x, 590);
	}

	/// <summary>
	/// x and y place only Node2D nodes; for others, such as timers, they are ignored.
	/// </summary>
	static T Add<T>(Node parent, string name, T node, float x = 0, float y = 0) where T : Node
	{
		node.Name = name;
		if (node is Node2D node2D) node2D.Position = new Vector2(x, y);
		parent.AddChild(node);
		return node;
	}

	static Timer NewTimer(double wait, bool oneShot, bool autostart, Action timeout)
	{
		var timer = new Timer { WaitTime = wait, OneShot = oneShot, Autostart = autostart };
		timer.Timeout += timeout;
		return timer;
	}

	static Texture2D Blank(string name) => new() { ResourceName = name };

	/// <summary>
	/// Bundle("rose") gives rose-0, rose-1 and rose-2, with numSprites matching the array's length.
	/// </summary>
	static FlowerSpriteBundle Bundle(string kind) => new()
	{
		numSprites = 3,
		Sprites = Enumerable.Range(0, 3).Select(i => Blank($"{kind}-{i}")).ToArray(),
	};

	// Runs one typed command and returns what it prints; every command but show ends with a frame.
	public static string Command(SceneTree tree, string line)
	{
		// Repeated spaces are dropped, so "move  10   20" still has three words and a blank line
		// has none.
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Invariant culture keeps the point as the decimal mark; a bad number throws
		// FormatException, caught below.
		float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
		try
		{
			// An empty or all-space line returns at once and runs no frame.
			switch (words.Length > 0 ? words[0] : "")
			{
				case "":
					return "";
				case "show":
					var text = new StringBuilder();
					foreach (var node in tree.Root.GetChildren()) Show(node, 0, text);
					return text.ToString();
				case "move" when words.Length == 3:
					tree.Root.WarpMouse(new Vector2(Number(1), Number(2)));
					break;
				// The when covers both words; a click is a press and a release, both pushed before
				// the one frame at the end.
				case "click" or "right" when words.Length == 1:
					var button = words[0] == "click" ? MouseButton.Left : MouseButton.Right;
					Push(tree, button, true);
					Push(tree, button, false);
					break;
				case "press" or "release" when words.Length == 1:
					Push(tree, MouseButton.Left, words[0] == "press");
					break;
				case "wait" when words.Length == 2:
					// The count is rounded and one more frame runs after the switch, so wait 0
					// plays exactly one frame, and a negative time plays just that one as well.
					for (int frames = (int)Math.Round(Number(1) / SceneTree.FrameTime); frames > 0; frames--) tree.Frame();
					break;
				default:
					// An unknown word or a wrong number of words, such as move 10, lands here and
					// runs no frame.
					return $"cannot read: {line}\n";
			}
		}
		catch (FormatException)
		{
			return $"cannot read: {line}\n";
		}
		tree.Frame();
		return "";
	}

	static void Push(SceneTree tree, MouseButton button, bool pressed) =>
		tree.Root.PushInput(new InputEventMouseButton { ButtonIndex = button, Pressed = pressed });

	static void Show(Node node, int depth, StringBuilder text)
	{
		// One line per node, two spaces a level, e.g. Main Node2D (0, 0); timers add their time
		// left to two decimals, and grouped nodes add their groups in brackets.
		text.Append(' ', depth * 2).Append(node.Name).Append(' ').Append(node.GetType().Name);
		if (node is Node2D node2D) text.Append(' ').Append(node2D.Position);
		if (node is Label label) text.Append(" \"").Append(label.Text).Append('"');
		if (node is Sprite2D { Texture: not null } sprite) text.Append(' ').Append(sprite.Texture.ResourceName);
		if (node is CanvasItem { Visible: false }) text.Append(" hidden");
		if (node is Timer timer) text.Append(' ').Append(timer.TimeLeft.ToString("0.00", CultureInfo.InvariantCulture));
		if (node.GetGroups().Any()) text.Append(" [").Append(string.Join(", ", node.GetGroups())).Append(']');
		text.Append('\n');
		foreach (var child in node.GetChildren()) Show(child, depth + 1, text);
	}
}
