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
		Insect _i = insect.Instantiate<Insect>();
		_i.direction = direction;
		Vector2 _p1, _p2;
		// The target lies 300 px past the opposite spawner's segment: right of it when direction
		// is true, left otherwise.
		if(direction) {_p1 = lSpawner.GetPoint(); _p2 = rSpawner.GetPoint() +  Vector2.Right * 300; }
		else {_p1 = rSpawner.GetPoint(); _p2 = lSpawner.GetPoint() - Vector2.Right * 300; }
		_i.Position = _p1;
		_i.LookAt(_p2);
		_i.endPoint = _p2;
		GetParent().AddChild(_i);
	}
}
