using System;

/// <summary>
/// A float range [min, max] to pick from.
/// </summary>
[Serializable]
public class RandomRange
{
	public float min;
	public float max;

	public RandomRange(float min, float max)
	{
		this.min = min;
		this.max = max;
	}

	public float Pick()
	{
		return UnityEngine.Random.Range(min, max);
	}

	public float Pick(System.Random random)
	{
		return min + (float)random.NextDouble() * (max - min);
	}
}
