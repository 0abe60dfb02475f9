// Stand-in for what Godot's source generator writes for each [Signal] delegate: an event that
// EmitSignal raises, and the SignalName names that src/ uses. The generator's own output calls
// into the engine, so it cannot serve with the stand-in engine.
using Godot;

#pragma warning disable CS0067 // raised through EmitSignal by reflection

public partial class Flower
{
	public event FlowerLockedOnEventHandler FlowerLockedOn;
	public event FlowerLockedOffEventHandler FlowerLockedOff;
	public event LeftGardenEventHandler LeftGarden;
	public event EatenByInsectEventHandler EatenByInsect;
	public event ScoredEventHandler Scored;
}

public partial class Hand
{
	public event LockedOnFlowerEventHandler LockedOnFlower;
	public event LockedOffFlowerEventHandler LockedOffFlower;

	public class SignalName
	{
		public const string LockedOnFlower = "LockedOnFlower", LockedOffFlower = "LockedOffFlower";
	}
}

public partial class Garden
{
	public event ScoredEventHandler Scored;

	public class SignalName
	{
		public const string Scored = "Scored";
	}
}

public partial class WaveManager
{
	public event SpawnInsectEventHandler SpawnInsect;
}
