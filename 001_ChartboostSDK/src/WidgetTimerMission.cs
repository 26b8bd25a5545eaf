using System;
using UnityEngine;

/// <summary>
/// The text of a key and the time left before new missions, asked again every refreshSeconds;
/// empty while isShown says no.
/// </summary>
public class WidgetTimerMission : MetroLabel
{
	private string _key;
	private int _refreshSeconds;
	private Func<bool> _isShown;
	private float _nextRefresh;

	public static WidgetTimerMission Create(MetroStyle style, string key, int refreshSeconds, Func<bool> isShown)
	{
		GameObject go = new GameObject(typeof(WidgetTimerMission).ToString());
		WidgetTimerMission timer = go.AddComponent<WidgetTimerMission>();
		timer._key = key;
		timer._refreshSeconds = refreshSeconds;
		timer._isShown = isShown;
		timer.Setup(style, timer.GetText());
		return timer;
	}

	private string GetText()
	{
		if (!_isShown())
		{
			return string.Empty;
		}
		TimeSpan left = AutoSingleton<MissionsManager>.Instance.NextMissionsStartTime() - AutoSingleton<BackendTime>.Instance.GetUtcTime();
		return _key.Localize() + " " + TimeUtil.FormatTimeLeft((float)left.TotalSeconds, 2);
	}

	private void Update()
	{
		if (Time.unscaledTime >= _nextRefresh)
		{
			_nextRefresh = Time.unscaledTime + _refreshSeconds;
			SetText(GetText());
		}
	}
}
