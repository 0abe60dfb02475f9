/*
 * An insect walks forward, steering toward the nearest usable flower, stops to eat one it touches
 * until AteFlower runs, then runs toward endPoint. A flower is usable only while neither returning
 * nor taken by the glove. Each hit knocks it sideways, and at zero health it shrinks away and
 * frees itself.
 */
using Godot;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class Insect : Node2D
{
	public int health = 3;
	float velocity = 0;
	public float walkSpeed = 3, runSpeed = 5;

	public Vector2 endPoint;
	bool ateFlower = false;
	bool isEatingFlower = false;
	Flower eatingFlower = null;
	public bool direction = true;

	Flower targetedFlower = null;
	AudioStreamPlayer2D audioPlayer;
	bool dying = false;

	public override void _Ready()
	{
		audioPlayer = GetNode<AudioStreamPlayer2D>("AudioPlayer");
	}
	public void Damage()
	{
		health--;
		if(health <= 0)
		{
			Dead();
		}
		audioPlayer.Play();
		// Knockback pushes away from the viewport's horizontal centre: right of centre, velocity
		// grows by 10.
		if(Position.X > GetViewportRect().Size.X/2)
			velocity += 10;
		else
			velocity -= 10;
	}

	public void Dead()
	{
		Area2D insectRadius = GetNode<Area2D>("InsectRadius");
		insectRadius.Monitorable = false;
		insectRadius.Monitoring = false;
		// ateFlower halts all flower logic, and dying stops the run to endPoint during the shrink.
		ateFlower = true;
		dying = true;
		Tween tween = CreateTween();
		tween.TweenProperty(this, "scale", Vector2.Zero, 1);
		tween.SetEase(Tween.EaseType.InOut);
		tween.SetTrans(Tween.TransitionType.Cubic);
		tween.Finished += QueueFree;
	}

	public void AreaEntered(Area2D area)
	{
		if(area.IsInGroup("KillScreen"))
		{
			QueueFree();
		}
		if(!ateFlower)
		{
			if(area.IsInGroup("Rose"))
			{
				Flower flower = (Flower)area;
				if(!flower.returning && !flower.takenByGlove) //Entrou mesmo no area de colisao
				{
					StartEatingFlower(flower);
				}
			}
		}
	}

	public void AreaExited(Area2D area)
	{
		if(area.IsInGroup("Rose"))
		{
			Flower flower = (Flower)area;
			if(flower == eatingFlower)
			{
				StopEatingFlower();
			}
		}
	}

	public void StartEatingFlower(Flower flower)
	{
		isEatingFlower = true;
		eatingFlower = flower;
		
		Tween tween = CreateTween();
		// GetAngleTo is relative to the current rotation, so adding Rotation gives the absolute
		// heading.
		tween.TweenProperty(this, "rotation", Rotation + GetAngleTo(flower.GlobalPosition), 0.6f);
		tween.SetEase(Tween.EaseType.In);
		tween.SetTrans(Tween.TransitionType.Cubic);

		GetNode<Godot.Timer>("EatingTimer").Start();
	}

	public void AteFlower()
	{
		eatingFlower.Eaten();
		isEatingFlower = false;
		eatingFlower = null;
		ateFlower = true;
	}

	public void StopEatingFlower()
	{
		isEatingFlower = false;
		eatingFlower = null;
		// Retargets the nearest usable flower in view so walking resumes at once.
		CheckForFlowers();
		GetNode<Godot.Timer>("EatingTimer").Stop();
	}

	public void SawFlower(Area2D area)
	{
		if(targetedFlower == null)
		{
			if(area.IsInGroup("Rose"))
			{
				Flower flower = (Flower)area;
				if(!flower.returning && !flower.takenByGlove)
				{
					targetedFlower = flower;
				}
			}
		}
	}

	public void CheckForFlowers()
	{
		List<Flower> nearFlowers = new List<Flower>();
		foreach(var area in GetNode<Area2D>("ViewRadius").GetOverlappingAreas())
		{
			if(area.IsInGroup("Rose"))
			{
				Flower flower = (Flower)area;
				if(!flower.returning && !flower.takenByGlove)
				{
					nearFlowers.Add(flower);
				}
			}
		}
		if(nearFlowers.Count > 0)
		{
			// MinBy picks the nearest visible flower.
			targetedFlower = nearFlowers.MinBy(x => x.Position.DistanceTo(Position));
		}
	}

	public void TurnTowards(Vector2 to, double delta)
	{
		float targetAngle = GetAngleTo(to);
		// Turning runs at 2 radians per second; within one step it snaps with LookAt instead of
		// overshooting.
		if(Mathf.Abs(targetAngle) < delta*2)
		{
			LookAt(to);
		}
		else
			Rotation += (float)(Math.Sign(targetAngle) * delta * 2);
	}
	public override void _Process(double delta)
	{
		Position += Vector2.Right * velocity;
		// Knockback decays by 20 per second, keeping its sign: 10 at delta 0.1 becomes 8.
		velocity = Mathf.Clamp(Mathf.Abs(velocity) - (float)delta*20, 0, 100) * Math.Sign(velocity);
		if(!ateFlower)
		{
			if(isEatingFlower)
			{
				if(eatingFlower == null || eatingFlower.returning || eatingFlower.takenByGlove)
				{
					StopEatingFlower();
				}
			}
			else
			{
				Position += Vector2.FromAngle(Rotation) * walkSpeed;

				if(targetedFlower != null && IsInstanceValid(targetedFlower))
				{
					TurnTowards(targetedFlower.GlobalPosition, delta);
				}
				else
				{
					// With no live target it walks straight while StopEatingFlower searches
					// ViewRadius.
					StopEatingFlower();
				}
			}
		}
		else
		{
			if(!dying)
			{
				TurnTowards(endPoint, delta);

				Position += Vector2.FromAngle(Rotation) * runSpeed;
			}
		}
	}
}
