/*
 * Shows a friend's car inventory as a framed five-column grid titled with the friend's name.
 * Tapping a car opens a friend car detail screen that holds this menu, so back from there returns
 * here. Back from this menu opens the garage-value leaderboard.
 */
using UnityEngine;

public class MenuFriendsGarage : MenuContent
{
	private string _friendsName;

	public MenuFriendsGarage()
		: base()
	{
	}

	public static MenuFriendsGarage Create(CarInventory cars, string friendsName)
	{
		GameObject go = new GameObject("MenuFriendsGarage");
		return go.AddComponent<MenuFriendsGarage>().Setup(cars, friendsName);
	}

	public override MetroWidget Navigation()
	{
		// The name is upper-cased and truncated to 9 characters before it fills the localized
		// header.
		return TitleWithBackButton(string.Format("txt_menuFriendsGarageHeader".Localize(), StringUtil.Trunc(_friendsName.ToUpper(), 9)), navigationSkin: MenuSkin.FontMedium);
	}

	public override void OnBackButton()
	{
		MenuContainer.Instance.AddContent(MenuLeaderboard.Create(LeaderboardType.garageValue, "txt_navigationLeaderboard"), WidgetTabsBar.Tabs.none, true);
	}

	public MenuFriendsGarage Setup(CarInventory cars, string friendsName)
	{
		_friendsName = friendsName;

		MetroLayout layout = MetroLayout.Create(Direction.vertical);
		Add(layout);

		WidgetCarInventory widgetCarInventory = CreateCarInventory(cars);
		layout.Add(widgetCarInventory);

		return this;
	}

	private WidgetCarInventory CreateCarInventory(CarInventory cars)
	{
		WidgetCarInventory widgetCarInventory = WidgetCarInventory.Create(cars,
			Direction.vertical, 12, 5,
			Mathf.CeilToInt(cars.Count / 5f), true, "sortFriendsGarage", false, false);
		widgetCarInventory.ChangeStyle(MetroStyle.FramedLayout);
		widgetCarInventory.SetViewportPadding(0.1f, 0.075f);
		widgetCarInventory.SetButtonAction(car => OnCarBtnClick(cars, car));

		return widgetCarInventory;
	}

	private void OnCarBtnClick(CarInventory cars, CarProfile car)
	{
		MenuContainer.Instance.AddContent(MenuFriendsCarInfo.Create(car, this), WidgetTabsBar.Tabs.garage, false);
	}
}
