/*
 * Car detail screen opened from a friend's garage; it keeps the garage menu it came from and
 * returns to that same instance, on the garage tab, when back is pressed.
 */
using UnityEngine;

public class MenuFriendsCarInfo : MenuCarInfo
{
	private MenuFriendsGarage _friendsGarageMenu;

	public MenuFriendsCarInfo()
		: base()
	{
	}

	public static MenuFriendsCarInfo Create(CarProfile car, MenuFriendsGarage friendsGarageMenu)
	{
		GameObject go = new GameObject("MenuFriendsCarInfo");
		var menu = go.AddComponent<MenuFriendsCarInfo>().Setup(car, null, false) as MenuFriendsCarInfo;
		menu._friendsGarageMenu = friendsGarageMenu;
		return menu;
	}

	public override void OnBackButton()
	{
		MenuContainer.Instance.AddContent(_friendsGarageMenu, WidgetTabsBar.Tabs.garage, true);
	}
}
