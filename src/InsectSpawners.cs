/*
 * Spawns insects that fly from a random point on one spawner to a point past the other spawner.
 * Each insect is added to this node's parent.
 */
using Godot;

public partial class InsectSpawners : Node
{
	[Export] public PackedScene insect;
	public Spawner lSpawner;
	public Spawner rSpawner;
	
	public override void _Ready()
	{
		base._Ready();
		lSpawner = GetNode<Spawner>("LeftSpawner");
		rSpawner = GetNode<Spawner>("RightSpawner");
	}
	public void Spawn()
	=> Spawn(true);
	public void Spawn(bool direction = true)
	{
		Insect newInsect = insect.Instantiate<Insect>();
		newInsect.direction = direction;
		Vector2 startPoint, endPoint;
		// True means left to right. The end point is pushed 300 units further out beyond the far
		// spawner.
		if(direction) {startPoint = lSpawner.GetPoint(); endPoint = rSpawner.GetPoint() +  Vector2.Right * 300; }
		else {startPoint = rSpawner.GetPoint(); endPoint = lSpawner.GetPoint() - Vector2.Right * 300; }
		newInsect.Position = startPoint;
		newInsect.LookAt(endPoint);
		newInsect.endPoint = endPoint;
		GetParent().AddChild(newInsect);
	}
}
