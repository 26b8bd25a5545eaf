/*
 * Shows one car body's details, either for a specific owned car or for the body config alone. When
 * the showroom holds no car for that body, a selector lists the owned cars of that body that are
 * at max level. Picking one toggles it as the chosen car and rebuilds the info widget. On back, if
 * there is still no showroom car and a car is chosen, a popup is pushed whose action returns to
 * the museum tab; otherwise the tab changes directly.
 */
using System.Collections.Generic;
using UnityEngine;


public class MenuShowroomInfo : MenuContent {

	private CarProfile _car;
	private BodyConfig _bc;
	private WidgetCarInfo _widgetCarInfo;
	private WidgetCarInventory _selector;

	public static MenuShowroomInfo Create(CarProfile car) {
		GameObject go = new GameObject("MenuShowroomInfo");
		// The body config comes from the car itself, so _bc and _car always describe the same body
		// in this path.
		return go.AddComponent<MenuShowroomInfo>().Setup(car, car.GetBodyConfig());
	}
	public static MenuShowroomInfo Create(BodyConfig bc) {
		GameObject go = new GameObject("MenuShowroomInfo");
		return go.AddComponent<MenuShowroomInfo>().Setup(null, bc);
	}

	public override MetroWidget Navigation() {
		return TitleWithBackButton(_bc.DisplayName);
	}

	public override void OnBackButton() {
		System.Action callBack = () => {
			MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.museum);
		};

		// The popup is pushed only when the showroom slot is empty and a car is chosen. With no
		// car chosen, or the slot already filled, the callback runs immediately.
		if (AutoSingleton<CarManager>.Instance.GetShowroomCar(_bc) == null && _car != null) {
			PopupShowroom popupShowroom = MetroMenuPage.Create<PopupShowroom>().Setup(_car);
			popupShowroom.SetShowOffCarAction(callBack);
			AutoSingleton<MetroMenuStack>.Instance.Push(popupShowroom, MetroAnimation.popup);
		} else {
			callBack();
		}
	}

	#region Setup
	protected MenuShowroomInfo Setup(CarProfile car, BodyConfig bc) {
		_car = car;
		_bc = bc;

		MetroLayout root = MetroLayout.Create(Direction.vertical);
		Add(root);

		if (_car != null) {
			_widgetCarInfo = WidgetCarInfo.Create(_car, true);
		} else {
			_widgetCarInfo = WidgetCarInfo.Create(_bc, true);
		}
		// Both this height and the one in RefreshLayout are 3.7, so a replaced info widget keeps
		// the same space.
		_widgetCarInfo.SetFixedSize(3.7f);
		root.Add( _widgetCarInfo );

		// If no showroom car is present, display a selector with all cars matching the category
		if (AutoSingleton<CarManager>.Instance.GetShowroomCar(_bc) == null) {
			root.Add(CreateBottomWidget());
		} else {
			root.Add(MetroSpacer.Create());
		}
		root.Add(MetroSpacer.Create().SetFixedSize(0.1f));

		return this;
	}
	#endregion


	protected MetroWidget CreateBottomWidget() {
		List<CarProfile> cars = new List<CarProfile>();
		foreach (CarProfile car in AutoSingleton<CarManager>.Instance.GetCarInventory()) {
			// A car is listed only if it has the same BodyID as this page and is at max level. For
			// example, three owned copies of the body, with one at max level, give a one-entry
			// selector.
			if (car.GetBodyConfig().BodyID.Equals(_bc.BodyID) && car.IsMaxLevel()) {
				cars.Add(car);
			}
		}
		
		// The cars are ordered by CarProfile's own comparison.
		cars.Sort();

		MetroWidget bottomWidget = null;
		if (cars.Count > 0) {
			// _selector is assigned only in this branch, so SelectCar can only be reached when at
			// least one car was listed.
			_selector = WidgetCarInventory.Create(cars, Direction.vertical, 12, 5, 1);
			_selector.ChangeStyle(MetroStyle.FramedLayout);
			_selector.SetViewportPadding(.1f, .1f);
			_selector.ClearOverlays();
			_selector.SetButtonAction(SelectCar);

			if (_car != null) {
				_selector.AddSelectOverlayOnCar(_car, "txt_popupFuseSelectedHeader");
			}
			bottomWidget = _selector;
		} else {
			bottomWidget = MetroLayout.Create(MetroStyle.FramedLayout);
			bottomWidget.Add(MetroSpacer.Create());

			MetroLabel shockingNoCars = MetroLabel.Create(new MetroStyleCarButtonOverlay(), "txt_menuShowroomNoCars");
			shockingNoCars.SetFont(MenuSkin.FontBig);
			shockingNoCars.SetFixedSize(1f);
			shockingNoCars.SetPadding(1.5f, 0f);
			shockingNoCars.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9TextTag));
			bottomWidget.Add(shockingNoCars);

			// The localized message is wrapped at 32 characters before it is placed in a fixed
			// 1.5-unit label.
			MetroLabel noCarsText = MetroLabel.Create(new MetroStyleCarButtonOverlay(), StringWrappingExtension.Wrap("txt_menuShowroomNoCarsMsg".Localize(), 32));
			noCarsText.SetPadding(1.5f, 0f);
			noCarsText.SetFixedSize(1.5f);
			noCarsText.SetFont(MenuSkin.FontDefault);
			noCarsText.AlignmentOffset += 0.2f;
			bottomWidget.Add(noCarsText);

			bottomWidget.Add(MetroSpacer.Create());

			// Both labels are rotated 10 degrees about the Z axis.
			shockingNoCars.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 10));
			noCarsText.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 10));
		}
		return bottomWidget;
	}

	#region CarSelection
	private void SelectCar(CarProfile car) {
		SelectCar(car, false);
	}

	private void SelectCar(CarProfile car, bool force) {
		// Tapping the selected car again deselects it. _car becomes null, the info falls back to
		// the body config, and going back skips the popup.
		if (_car == car) {
			_selector.ClearOverlayOnCar(_car);
			_car = null;
		} else {
			// The overlay is cleared on the previous _car, which may be null when nothing was
			// chosen yet.
			_selector.ClearOverlayOnCar(_car);
			_car = car;
			_selector.AddSelectOverlayOnCar(_car, "txt_popupFuseSelectedHeader");
		}

		_selector.Reflow();
		RefreshLayout();
	}

	void RefreshLayout() {
		WidgetCarInfo newWidgetCarInfo = null;
		if (_car != null) {
			newWidgetCarInfo = WidgetCarInfo.Create(_car, true);
		} else {
			newWidgetCarInfo = WidgetCarInfo.Create(_bc, true);
		}

		newWidgetCarInfo.SetFixedSize(3.7f);
		// Replace swaps the new widget into the old one's place and returns the old one, which is
		// destroyed. The field is then pointed at the new widget so the next refresh replaces the
		// right one.
		_widgetCarInfo.Replace(newWidgetCarInfo).Destroy();
		_widgetCarInfo = newWidgetCarInfo;
	}
	#endregion
}
