/*
 * Grows a flower over time. It advances its sprite through the bundle's stages and pauses to ask
 * for water at set points. Growth in _Process stops while the glove holds the flower or while it
 * eases back to oldPosition. Mouse enter and exit re-emit lock signals carrying the flower. Being
 * eaten or leaving clears its cell in garden.flowers, emits LeftGarden with whether it is a rose,
 * and queues the node for freeing. Leaving also emits Scored unless the flower is a weed.
 */
using Godot;

public partial class Flower : Area2D
{
    [Signal]
    public delegate void FlowerLockedOnEventHandler(Flower flower);

    [Signal]
    public delegate void FlowerLockedOffEventHandler(Flower flower);

    [Signal]
    public delegate void LeftGardenEventHandler(bool isRose);

    [Signal]
    public delegate void EatenByInsectEventHandler();

    [Signal]
    public delegate void ScoredEventHandler();

    public double growthLimit = 5;
    public double growth = 0;
    public int needsWatering = 0;
    public int watered = 0;
    public bool canGrow = true;
    public bool needWater = false;
    public bool takenByGlove = false;
    public bool returning = false;
    private static float returnTime = 0.8f;

    public Vector2I pos;
    public Vector2 oldPosition;
    public Garden garden;

    private Sprite2D needWaterSprite;
    public FlowerSpriteBundle flowerBundle;
    private Sprite2D flowerSprite;
    private int textureNumLimit;
    private int textureNum = 0;

    public override void _Ready()
    {
        needWaterSprite = GetNode<Sprite2D>("NeedWaterSprite");
        flowerSprite = GetNode<Sprite2D>("FlowerSprite");

        // flowerBundle must be assigned before the node enters the tree, because this reads its
        // sprite count and first texture.
        textureNumLimit = flowerBundle.numSprites;

        flowerSprite.Texture = flowerBundle.Sprites[0];
       
        // Roses override the defaults, needing three waterings and 15 seconds of growth, since
        // growth accumulates delta.
        if (IsInGroup("Rose"))
        {
            needsWatering = 3;
            growthLimit = 15;
        }
    }

    public void AskWater()
    {
        canGrow = false;
        needWater = true;
        needWaterSprite.Visible = true;
    }

    public void Watered()
    {
        if (needWater)
        {
            canGrow = true;
            needWater = false;
            watered++;
        }
        needWaterSprite.Visible = false;
    }

    public void MouseEnteredFlower()
    {
        EmitSignal("FlowerLockedOn", this);
    }

    public void MouseExitedFlower()
    {
        EmitSignal("FlowerLockedOff", this);
    }

    /// <summary>
    /// Setting returning pauses growth until the 0.8 second eased move back to oldPosition
    /// finishes.
    /// </summary>
    public void Release()
    {
        returning = true;
        Tween tween = CreateTween();
        tween.SetEase(Tween.EaseType.Out);
        tween.SetTrans(Tween.TransitionType.Expo);
        tween.TweenProperty(this, "global_position", oldPosition, returnTime);
        tween.Finished += () => returning = false;
    }

    public void Eaten()
    {
        EmitSignal("EatenByInsect");
        CleanGarden();
    }

    public void LeaveGarden()
    {
        if (IsInGroup("Weed"))
        {
            
        }
        else
        {
            EmitSignal("Scored");    
        }
        CleanGarden();
    }

    private void CleanGarden()
    {
        // The grid cell is cleared first so garden.flowers no longer refers to this
        // queued-for-freeing node.
        garden.flowers[pos.X, pos.Y] = null;
        EmitSignal("LeftGarden", IsInGroup("Rose"));
        QueueFree();
    }

    public override void _Process(double delta)
    {
        if (takenByGlove || returning)
        {
            return;
        }
        if (canGrow && growth < growthLimit)
        {
            growth += delta;
            // For a rose, the thresholds 15/4*(watered+2)-0.2 fall at 7.3, 11.05 and 14.8.
            // AskWater then halts growth until Watered is called.
            if (needsWatering > 0 && watered < needsWatering && growth > growthLimit / (needsWatering + 1) * (watered + 2) - 0.2f)
            {
                AskWater();
            }
            // With growthLimit 5 and 3 sprites, the stages switch at 5/3*2-0.1≈3.23 and 4.9.
            if (textureNum < flowerBundle.numSprites - 1 && growth > growthLimit /flowerBundle.numSprites * (textureNum + 2) - 0.1f)
            {
                textureNum++;
                flowerSprite.Texture = flowerBundle.Sprites[textureNum];
            }
        }
    }
}
