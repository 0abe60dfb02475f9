/*
 * Schedules insect waves. InitiateWave picks an insect count, a direction mode and randomized
 * timer durations. Each Spawn call then emits SpawnInsect with a direction and uses up one insect
 * until the count reaches zero.
 */
using Godot;
using System;

public partial class WaveManager : Node
{
	[Signal]
	public delegate void SpawnInsectEventHandler(bool direction);
		
	public Timer waveTimer;
	public Timer spawnTimer;

	private static Random random = new Random();

	private static int spawnNumCount = 4;
	private static int spawnNumRand = 2;
	private static float waveTime = 20.0f;
	private static float waveRand = 5.0f;
	private static float spawnTime = 2.0f;
	private static float spawnRand = 1.5f;

	private int spawnNum = 0;
	private int direction = 0;

    public override void _Ready()
    {
        base._Ready();
		spawnTimer = GetNode<Timer>("SpawnTimer");
		waveTimer = GetNode<Timer>("WaveSpawnTimer");
    }
    public void InitiateWave()
	{
		// Gives 4 plus 0 to 2, so 4 to 6 insects.
		spawnNum = spawnNumCount + random.Next(spawnNumRand+1);
		// Draws 0 to 6: 6 becomes mixed mode 2 (1 in 7), and the rest fold by parity, so modes 0
		// and 1 each get 3 in 7.
		direction = random.Next(7);
        if (direction == 6) direction = 2;
        else direction %= 2;

        // Jitter spans half the range either side: spawning after 1.25 to 2.75 s, the next wave
        // after 17.5 to 22.5 s.
        spawnTimer.Start(spawnTime+(random.NextDouble()-0.5)*spawnRand);
		waveTimer.Start(waveTime+(random.NextDouble()-0.5)*waveRand);
	}

	public void Spawn()
	{
		if (spawnNum != 0)
		{		
			spawnNum--;
			// Mode 0 sends true and mode 1 false; mode 2 flips a coin for each insect.
			bool actualDirection = direction == 0? true:false;
			if (direction == 2){
                actualDirection = random.Next(2) == 0;
            }

			EmitSignal("SpawnInsect", actualDirection);
		}
	}
}
