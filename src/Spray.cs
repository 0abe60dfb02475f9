/*
 * Holding the left mouse button while activated sets the spraying flag and starts the attack
 * timer. Releasing the button or deactivating clears the flag and stops the timer.
 * SpawnSprayDroplet emits a droplet only while activated and spraying. Attack damages each insect
 * whose area overlaps the hand's spray area.
 */
using Godot;

public partial class Spray : HandUtility
{	[Export] public PackedScene sprayDroplet;
	Node2D dropletSpawn;
	public bool isSpraying = false;
	public Timer attackTimer;

	public override void _Ready()
	{
		base._Ready();

		dropletSpawn = GetNode<Node2D>("DropletSpawn");
		attackTimer = GetNode<Timer>("AttackTimer");
	}

	public override void _Input(InputEvent @event)
	{
		base._Input(@event);

		if (activated && @event is InputEventMouseButton mouseEvent)
		{
			if (mouseEvent.ButtonIndex == MouseButton.Left)
			{
				if (mouseEvent.Pressed)
				{
					StartSpraying();
				}
				else
				{
					StopSpraying();
				}
			}
		}
	}

	void StartSpraying()
	{
		isSpraying = true;
		attackTimer.Start();
	}

	void StopSpraying()
	{
		isSpraying = false;
		attackTimer.Stop();
	}

	public override void Deactivate()
	{
		base.Deactivate();

		// Stopping here keeps a button still held at deactivation from leaving the timer running.
		StopSpraying();
	}


	public void SpawnSprayDroplet()
	{
		if (activated && isSpraying)
		{
			Droplet droplet = (Droplet)sprayDroplet.Instantiate();
			droplet.GlobalPosition = dropletSpawn.GlobalPosition;
			// The droplet's target sits 60 units left of the hand.
			droplet.flowerPos = hand.GlobalPosition - Vector2.Right * 60;
			GetParent().AddChild(droplet);
		}
	}

	public void Attack()
	{
		foreach (Area2D item in hand.sprayArea.GetOverlappingAreas())
		{
			if(item.IsInGroup("Insect"))
			{
				Insect insect = item.GetParent<Insect>();
				insect.Damage();
			}
		}
	}
}
