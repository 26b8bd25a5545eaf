/*
 * Car detail screen for a friend's showroom car; back returns to the stored showroom menu instance
 * on the museum tab instead of building a new one.
 */
using UnityEngine;

public class MenuFriendsShowroomInfo : MenuCarInfo
{
	private MenuFriendsShowroom _friendsShowroomMenu;

	public MenuFriendsShowroomInfo()
		: base()
	{
	}

	public static MenuFriendsShowroomInfo Create(CarProfile car, MenuFriendsShowroom friendsShowroomMenu)
	{
		GameObject go = new GameObject("MenuFriendsShowroomInfo");
		// The base Setup result is cast back to this type so the showroom reference can be stored
		// on it.
		var menu = go.AddComponent<MenuFriendsShowroomInfo>().Setup(car, null, false) as MenuFriendsShowroomInfo;
		menu._friendsShowroomMenu = friendsShowroomMenu;
		return menu;
	}

	public override void OnBackButton()
	{
		MenuContainer.Instance.AddContent(_friendsShowroomMenu, WidgetTabsBar.Tabs.museum, true);
	}
}
