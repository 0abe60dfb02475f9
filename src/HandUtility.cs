/*
 * Left-clicking the sprite activates it, raising its ZIndex, and reports it to the hand; a right
 * click while active clears the hand's reference and deactivates it. Each frame it eases toward
 * the hand plus handOffset, or back to its panel.
 */
using Godot;

public partial class HandUtility : Sprite2D
{
	[Export]
	public Vector2 handOffset;
	[Export]
	public Hand hand;
	public bool activated = false;
	[Export]
	public Sprite2D panel;

	public void InputEvent(Node viewport, InputEvent iEvent, int shapeIdx)
	{
		if(iEvent is InputEventMouseButton e)
		{
			if(e.Pressed && e.ButtonIndex == MouseButton.Left)
			{
				Activate();
				hand.ActivatedHandUtility(this);
			}
		}
	}

	public virtual void Activate()
	{
		activated = true;
		this.ZIndex = 2;
	}

	public virtual void Deactivate()
	{
		activated = false;
		this.ZIndex = 0;
	}

	public override void _Input(InputEvent @event)
	{
		base._Input(@event);
		if(@event is InputEventMouseButton e)
		{
			if(e.ButtonIndex == MouseButton.Right)
			{
				if(activated)
				{
					hand.handUtility = null;
					Deactivate();
				}
			}
		}
	}
	public override void _Process(double delta)
	{
		if(activated)
		{
			// Each frame closes 40% of the remaining gap, so movement eases out.
			Position = Position.Lerp(hand.Position + handOffset, 0.4f);
		}
		else
		{
			Position = Position.Lerp(panel.Position, 0.4f);
		}
	}
}
