/*
 * Runs a timed watering of the flower the hand rests on. While the can is active and that flower
 * needs water, the watering timer runs. Droplets aimed at the flower spawn during that run, with a
 * sound, and the flower is marked watered on completion. Each frame with the timer idle retries
 * starting a run.
 */
using Godot;

public partial class WateringCan : HandUtility
{
	[Export]
	public PackedScene droplet;
	
	public static double time = 1.5;
	public Timer wateringTimer;
	
	private Node2D dropletSpawn;
	

	public override void _Ready()
	{
		base._Ready();
		dropletSpawn = GetNode<Node2D>("DropletSpawn");
		wateringTimer = GetNode<Timer>("WateringTimer");
	}

	public override void Activate()
	{
		base.Activate();
		CheckFlower();
	}

	public override void Deactivate()
	{
		base.Deactivate();
		wateringTimer.Stop();
	}

	public void SpawnDroplet()
	{
		// Droplets spawn only during a watering run; a stopped timer reports zero time left.
		if (activated && wateringTimer.TimeLeft != 0)
		{
			Droplet spawn = (Droplet)droplet.Instantiate();

			spawn.GlobalPosition = dropletSpawn.GlobalPosition;
			spawn.flowerPos = hand.setOnFlower.GlobalPosition;

			// Added to the parent rather than the can, so droplets don't follow the can's
			// transform.
			GetParent().AddChild(spawn);

			AudioStreamPlayer2D audioPlayer = GetNode<AudioStreamPlayer2D>("AudioPlayer");
			if (!audioPlayer.Playing)
			{
				audioPlayer.Play();
			}
		}
	}

	public void CheckFlower()
	{
		Flower possibleFlower = hand.setOnFlower;

		if (activated && possibleFlower != null && IsInstanceValid(possibleFlower) && possibleFlower.needWater)
		{
			wateringTimer.Start(time);
		}
	}
	public void WateringBroke()
	{
		wateringTimer.Stop();
	}
	public void WateringComplete()
	{
		hand.setOnFlower.Watered();
	}

	public override void _Process(double delta)
	{
		base._Process(delta);
		// An idle timer means no run, so a new one may start; a running timer is left untouched so
		// the run is not restarted.
		if(wateringTimer.TimeLeft == 0) 
		{
			CheckFlower();
		}
	}
}
