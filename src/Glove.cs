using Godot;

public partial class Glove : HandUtility
{

	public bool isPlantTaken = false;
	public Flower plantTaken; 

	public override void _Input(InputEvent @event)
	{
		base._Input(@event);
		if(activated)
		{
			if(@event is InputEventMouseButton e)
			{
				if(e.ButtonIndex == MouseButton.Left && e.Pressed)
				{
					// Every click action, even dropping into the bin or shop, requires the hand to
					// be over some flower; over empty ground a click does nothing.
					if(hand.setOnFlower != null)
					{
						if(hand.overGarbageBin)
						{
							if(isPlantTaken)
							{
								// Only weeds go in the bin and only roses sell at the shop;
								// anything else stays held.
								if(plantTaken.IsInGroup("Weed"))
								{
									plantTaken.LeaveGarden();
									plantTaken = null;
									isPlantTaken = false;
								}
							}	
						}
						else if(hand.overShop)
						{
							if(isPlantTaken)
							{
								if(plantTaken.IsInGroup("Rose"))
								{
									plantTaken.LeaveGarden();
									plantTaken = null;
									isPlantTaken = false;
								}
							}
						}
						else
						{
							TakeFlower(); //If the hand is over a flower, take it
						}
					}
				}
			}
		}
	}

	public void TakeFlower()
	{
		if(hand.setOnFlower != null)
		{
			if(IsInstanceValid(hand.setOnFlower))
			{
				// Weeds can be picked at any size, other plants only once growth exceeds
				// growthLimit.
				if(hand.setOnFlower.IsInGroup("Weed") || hand.setOnFlower.growth > hand.setOnFlower.growthLimit)
				{
					// Picking a different plant releases the held one first, so at most one plant
					// is marked takenByGlove.
					if(isPlantTaken && hand.setOnFlower != plantTaken)
					{
						FreeGlove(); //If the glove is already holding a plant, free it
					}
					plantTaken = hand.setOnFlower;
					plantTaken.takenByGlove = true; //Set the takenByGlove variable to true
					isPlantTaken = true;
				}
				
			}
		}
	}

	public void FreeGlove()
	{
		// Clearing the flag before checking validity keeps the glove consistent even when the
		// plant was already freed.
		if(isPlantTaken)
		{
			isPlantTaken = false; //Set the isPlantTaken variable to false
			if(IsInstanceValid(plantTaken))
			{
				plantTaken.takenByGlove = false; //Set the takenByGlove variable to false
				plantTaken.Release();
			}
			plantTaken = null;
		}
	}

	public override void Deactivate()
	{
		base.Deactivate();
		FreeGlove();
	}


	public override void _Process(double delta)
	{
		base._Process(delta);
		if(isPlantTaken)
		{
			if(IsInstanceValid(plantTaken))
			{
				// The held plant copies the glove's position every frame, so it trails the mouse.
				plantTaken.GlobalPosition = GlobalPosition; //Set the plant's position to the hand's position
			}
			else
			{
				FreeGlove(); //If the plant no longer exists, free the glove
			}
			
		}
	}
}
