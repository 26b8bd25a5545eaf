/*
 * Create calls the getter once for the first text and sets the next refresh one second later.
 * Update then polls unscaled time, so refreshes go on while the time scale is zero.
 */
using System;
using UnityEngine;

/// <summary>
/// Label whose text is asked again every second.
/// </summary>
public class MetroLabelTimer : MetroLabel
{
	private Func<string> _getText;
	private float _nextRefresh;

	public static MetroLabelTimer Create(MetroStyle style, Func<string> getText)
	{
		GameObject go = new GameObject(typeof(MetroLabelTimer).ToString());
		MetroLabelTimer timer = go.AddComponent<MetroLabelTimer>();
		timer._getText = getText;
		timer.Setup(style, getText());
		timer._nextRefresh = Time.unscaledTime + 1f;
		return timer;
	}

	private void Update()
	{
		if (Time.unscaledTime >= _nextRefresh)
		{
			_nextRefresh = Time.unscaledTime + 1f;
			SetText(_getText());
		}
	}
}
