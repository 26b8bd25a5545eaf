using UnityEngine;

/// <summary>
/// A Duration on real time, unaffected by Time.timeScale.
/// </summary>
public class RealtimeDuration : Duration
{
	public RealtimeDuration(float duration) : base(duration)
	{
	}

	protected override float Now()
	{
		return Time.realtimeSinceStartup;
	}
}
