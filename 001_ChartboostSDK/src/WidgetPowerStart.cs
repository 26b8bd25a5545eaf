using UnityEngine;

/// <summary>
/// A power meter that sweeps up and down once a second after Animate.
/// </summary>
public class WidgetPowerStart : WidgetBoostMeter
{
	private float _start = -1f;

	public static WidgetPowerStart Create()
	{
		WidgetPowerStart widget = new GameObject(typeof(WidgetPowerStart).ToString()).AddComponent<WidgetPowerStart>();
		widget.Setup(() => BoostState.none, widget.GetValue01, null);
		return widget;
	}

	public void Animate()
	{
		_start = Time.realtimeSinceStartup;
	}

	public float GetValue01()
	{
		return _start < 0f ? 0f : Mathf.PingPong(Time.realtimeSinceStartup - _start, 1f);
	}
}
