/*
 * Shows a car icon that StartAnimation shakes for one second of real time. Afterwards the icon is
 * set upright again and AnimationCompletedEvent fires. If the car has no icon, only the wait and
 * the event happen.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// The run's broken car; the repair animation shakes it for a second, then AnimationCompletedEvent
/// fires.
/// </summary>
public class WidgetAnimationBrokenCar : MetroWidget
{
	public event Action AnimationCompletedEvent;

	private MetroIcon _icon;

	public static WidgetAnimationBrokenCar Create(CarProfile car)
	{
		WidgetAnimationBrokenCar widget = new GameObject(typeof(WidgetAnimationBrokenCar).ToString()).AddComponent<WidgetAnimationBrokenCar>();
		widget._icon = WidgetIconCar.Create(car, false, 1f);
		if (widget._icon != null)
		{
			widget.Add(widget._icon);
		}
		return widget;
	}

	public void StartAnimation()
	{
		StartCoroutine(RepairCR());
	}

	private IEnumerator RepairCR()
	{
		RealtimeDuration delay = new RealtimeDuration(1f);
		while (!delay.IsDone())
		{
			if (_icon != null)
			{
				// The tilt is 10° × sin(progress × 8π) × (1 − progress): four full swings that
				// shrink to zero. At progress 0.5 the sine is 0, so the icon is upright at that
				// moment.
				_icon.transform.localRotation = Quaternion.Euler(0f, 0f, 10f * Mathf.Sin(delay.Value01() * Mathf.PI * 8f) * (1f - delay.Value01()));
			}
			yield return null;
		}
		if (_icon != null)
		{
			// The upright rotation is set explicitly, because the last frame's rotation may not
			// have been exactly zero.
			_icon.transform.localRotation = Quaternion.identity;
		}
		if (AnimationCompletedEvent != null)
		{
			AnimationCompletedEvent();
		}
	}
}
