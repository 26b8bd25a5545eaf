using UnityEngine;

/// <summary>
/// A span of game time (Time.time) started on creation.
/// </summary>
public class Duration
{
	private float _start;
	private float _duration;

	public Duration(float duration)
	{
		_start = Now();
		_duration = duration;
	}

	protected virtual float Now()
	{
		return Time.time;
	}

	public bool IsDone()
	{
		return Now() - _start >= _duration;
	}

	public float Value01()
	{
		return _duration > 0f ? Mathf.Clamp01((Now() - _start) / _duration) : 1f;
	}
}
