/*
 * Spins while tweening for 0.6 s toward a jittered point near flowerPos, then frees itself.
 * Separate tweens scale it to one and fade it to 0.1 alpha over 0.55 s.
 */
using Godot;
using System;

public partial class SprayDroplet : Droplet
{
	static Random random = new();

	public override void _Ready()
	{
		Rotation = (float)random.NextDouble() * float.Pi;

		var tween = CreateTween();
		// Each random value minus 0.5 lies in [-0.5, 0.5), so the offset is up to ±25 units on
		// each axis.
		tween.TweenProperty(this, "global_position", flowerPos + Vector2.Right * 50 * ((float)random.NextDouble() - 0.5f) + Vector2.Down * 50 * ((float)random.NextDouble() - 0.5f), 0.6f);
		tween.SetEase(Tween.EaseType.In);
		tween.SetTrans(Tween.TransitionType.Cubic);
		tween.Finished += QueueFree;


		var tween2 = CreateTween();
		tween2.SetTrans(Tween.TransitionType.Cubic);
		tween2.TweenProperty(this, "scale", Vector2.One, 0.55f);


		var tween3 = CreateTween();
		tween3.TweenProperty(this, "modulate", new Color(1f, 1f, 1f, 0.1f), 0.55f);
	}

	public override void _Process(double delta)
	{
		Rotation += (float)delta * 1.5f;
	}
}
