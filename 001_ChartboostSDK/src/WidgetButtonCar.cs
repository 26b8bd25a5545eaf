/*
 * Wraps a WidgetCar in a square, transparent button that has empty-slot backgrounds for its normal
 * and pressed states. All overlay methods pass straight through to the inner WidgetCar. The
 * disabled overlay also turns this component off and back on.
 */
using UnityEngine;

/// <summary>
/// A square slot button showing a WidgetCar; the overlay calls go to it. A disabled overlay also
/// disables the button.
/// </summary>
public class WidgetButtonCar : MetroButton
{
	private WidgetCar _widgetCar;

	public static WidgetButtonCar Create(CarProfile car)
	{
		WidgetButtonCar button = new GameObject(typeof(WidgetButtonCar).ToString()).AddComponent<WidgetButtonCar>();
		button.ChangeStyle(MetroStyle.Transparent);
		button.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9EmptySlot));
		button.AddPressedBackground(new MetroBackgroundSlice9(MenuSkin.Slice9EmptySlotPressed));
		button.SetConstraint(MetroConstraint.Square);
		button._widgetCar = WidgetCar.Create(car);
		// The WidgetCar is the button's only content, so it fills the slot and its overlays appear
		// on the button.
		button.Add(button._widgetCar);
		return button;
	}

	public void ShowBottomInfo(WidgetCar.BottomInfo info) { _widgetCar.ShowBottomInfo(info); }
	public void AddRepairOverlay(bool showIcon) { _widgetCar.AddRepairOverlay(showIcon); }
	public void AddInUseOverlay(string text, int layer) { _widgetCar.AddInUseOverlay(text, layer); }
	public void ClearOverlay() { _widgetCar.ClearOverlay(); }
	/// <summary>
	/// Turning off the button component goes with the dark mask, so they change together;
	/// RemoveDisabledOverlay turns both back.
	/// </summary>
	public void AddDisabledOverlay(int layer) { _widgetCar.AddDisabledOverlay(layer); enabled = false; }
	public void RemoveDisabledOverlay() { _widgetCar.RemoveDisabledOverlay(); enabled = true; }
	public void AddXPBonusOverlay(float percentage, int layer) { _widgetCar.AddXPBonusOverlay(percentage, layer); }
	public void AddXPBonusBadge(int layer) { _widgetCar.AddXPBonusBadge(layer); }
	public void ClearXPOverlay() { _widgetCar.ClearXPOverlay(); }
}
