/*
 * Shows the XP meter for one car, using the car's level, progress and maximum level. Create starts
 * it at the current values. The overrides let WidgetXP read the live values afterwards.
 */
using UnityEngine;

/// <summary>
/// A car's XP meter; "MAX" at its top level.
/// </summary>
public class WidgetCarXP : WidgetXP
{
	private CarProfile _car;

	public static WidgetCarXP Create(CarProfile car)
	{
		WidgetCarXP widget = new GameObject(typeof(WidgetCarXP).ToString()).AddComponent<WidgetCarXP>();
		widget._car = car;
		widget.Setup(car.GetLevel(), car.GetLevelProgress());
		return widget;
	}

	protected override int TargetLevel()
	{
		return _car.GetLevel();
	}

	protected override float TargetProgress()
	{
		return _car.GetLevelProgress();
	}

	protected override int MaxLevel()
	{
		return _car.GetMaxLevel();
	}

	protected override string Caption(int level)
	{
		// Only a car at or above its maximum level gets a caption (the "MAX" key); all other
		// levels show nothing.
		return level >= MaxLevel() ? "txt_widgetXPMax" : string.Empty;
	}
}
