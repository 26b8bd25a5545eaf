/*
 * Builds the fusion screen as a vertical column. The column holds a row of the material cars, a
 * label with the XP they give, the large resulting car, and its name and level. Playing and the
 * completion event come from WidgetAnimation.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fusion shown: the material cars, the XP they gave, and the resulting car with its level.
/// </summary>
public class WidgetAnimationFuseCars : WidgetAnimation
{
	public static WidgetAnimationFuseCars Create(List<CarProfile> fusedCars, CarProfile baseCar, CarProfile resultCar)
	{
		WidgetAnimationFuseCars widget = new GameObject(typeof(WidgetAnimationFuseCars).ToString()).AddComponent<WidgetAnimationFuseCars>();
		MetroLayout column = MetroLayout.Create(Direction.vertical);
		widget.Add(column);

		MetroLayout row = MetroLayout.Create(Direction.horizontal);
		int xp = 0;
		foreach (CarProfile car in fusedCars)
		{
			// XP is summed per material car against the base car, so the same car can be worth
			// different XP for different bases.
			xp += FuseHelper.GetXPValue(baseCar, car);
			MetroIcon icon = WidgetIconCar.Create(car, false, 1f);
			// An empty spacer keeps the car's place in the row when it has no icon.
			row.Add(icon != null ? icon : (MetroWidget)MetroSpacer.Create());
		}
		column.Add(row);
		column.Add(MetroLabel.Create(MetroStyle.LevelBig, "txt_popupCarFuseXP".Localize(xp)).SetMass(0.5f));

		MetroIcon result = WidgetIconCar.Create(resultCar, true, 1f);
		// Mass 2 against 0.5 for the labels gives the result car most of the column's height; a
		// spacer with the same mass keeps the layout when the icon is missing.
		column.Add(result != null ? result.SetMass(2f) : MetroSpacer.Create(2f));
		column.Add(MetroLabel.Create(MetroStyle.Title, resultCar.GetDisplayName()).SetMass(0.5f));
		column.Add(MetroLabel.Create(MetroStyle.Level, "txt_accountLevel".Localize(resultCar.GetLevel())).SetMass(0.5f));
		return widget;
	}
}
