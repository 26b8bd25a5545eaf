using System;

/// <summary>
/// Seeds UnityEngine.Random so a run can be replayed.
/// </summary>
public static class SeedUtil
{
	public static int ResetSeed()
	{
		int seed = Environment.TickCount & int.MaxValue;
		SetSeed(seed);
		return seed;
	}

	public static void SetSeed(int seed)
	{
		UnityEngine.Random.InitState(seed);
	}
}
