/*
 * Tweens this sprite over 0.2 seconds to a random point within 10 pixels of flowerPos on each
 * axis, then frees it.
 */
using Godot;
using System;

public partial class Droplet : Sprite2D
{
    private static Random random = new();
    public Vector2 flowerPos;
    public override void _Ready()
    {
        Tween tween = CreateTween();

        tween.TweenProperty(this, "global_position", flowerPos + Vector2.Right * 20 * (float)(random.NextDouble() - 0.5) + Vector2.Down * 20 * (float)(random.NextDouble() - 0.5), 0.2f);
        tween.Finished += () => QueueFree();
    }
}
