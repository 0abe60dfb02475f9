/*
 * Follows the mouse each frame and records, through public methods, which flower the pointer is
 * locked on and whether it is over the shop or garbage bin. It also holds the single active hand
 * utility, which can be switched or toggled off.
 */
using Godot;

public partial class Hand : Node2D
{

	[Signal]
	public delegate void LockedOnFlowerEventHandler();
	[Signal]
	public delegate void LockedOffFlowerEventHandler();

	public HandUtility handUtility;
	public Flower setOnFlower;
	public bool overGarbageBin = false;
	public bool overShop = false;
	public Area2D sprayArea;

	public override void _Ready()
	{
		base._Ready();
		sprayArea = GetNode<Area2D>("MouseSprayArea");
	}

	/// <summary>
	/// The old utility is always deactivated first; picking the one already active leaves none, so
	/// selecting it again toggles it off.
	/// </summary>
	public void ActivatedHandUtility(HandUtility handUtility)
	{
		if(this.handUtility != null)
			this.handUtility.Deactivate(); //Deactivate the current handUtility

		if(this.handUtility == handUtility) //If the new handUtility is the same as the current one, do not set it
			this.handUtility = null;
		else //Otherwise, set the new handUtility
		  	this.handUtility = handUtility;
	}

	public void OnAreaEntered(Area2D area)
	{
	}

	public void OnAreaExited(Area2D area)
	{
	}

	public void FlowerLockedOn(Flower flower)
	{
		setOnFlower = flower;
		EmitSignal(SignalName.LockedOnFlower);
	}

	public void FlowerLockedOff(Flower flower)
	{
		// Clears only when the exiting flower is the tracked one, so a late exit from an earlier
		// flower keeps a newer lock.
		if(flower == setOnFlower)
		{	
			setOnFlower = null;
			EmitSignal(SignalName.LockedOffFlower);
		}
	}


	public void EnteredShop()
	{
		overShop = true;
	}

	public void EnteredGarbageBin()
	{
		overGarbageBin = true;
	}

	public void ExitedShop()
	{
		overShop = false;
	}

	public void ExitedGarbageBin()
	{
		overGarbageBin = false;
	}


	public override void _Process(double delta)
	{
		GlobalPosition = GetGlobalMousePosition();
	}
}
