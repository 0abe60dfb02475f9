/*
 * Caches two marker positions in _Ready, then returns a uniformly random point on the segment
 * between them.
 */
using Godot;
using System;
public partial class Spawner : Node
{	
	static Random random = new Random();
	[Export]	public bool direction;
	Vector2 p1;
	Vector2 p2;
	public override void _Ready()
	{
		p1 = GetNode<Node2D>("Point1").GlobalPosition;
		p2 = GetNode<Node2D>("Point2").GlobalPosition;
	}
	public Vector2 GetPoint()
	{
		return p1.Lerp(p2, (float) random.NextDouble());
	}
}
