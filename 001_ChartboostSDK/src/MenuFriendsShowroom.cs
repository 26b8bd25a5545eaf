/*
 * Shows a friend's showroom inventory in a framed widget titled with the friend's name; back opens
 * the leaderboard ranked by the number of showroom cars.
 */
using UnityEngine;

public class MenuFriendsShowroom : MenuContent
{
	private string _friendsName;

	public MenuFriendsShowroom()
		: base()
	{
	}

	public static MenuFriendsShowroom Create(ShowroomInventory cars, string friendsName)
	{
		GameObject go = new GameObject("MenuFriendsShowroom");
		return go.AddComponent<MenuFriendsShowroom>().Setup(cars, friendsName);
	}

	public override MetroWidget Navigation()
	{
		// The name is upper-cased and truncated to 10 characters, one more than the garage header
		// allows.
		return TitleWithBackButton(string.Format("txt_menuFriendsShowroomHeader".Localize(), StringUtil.Trunc(_friendsName.ToUpper(), 10)), navigationSkin: MenuSkin.FontMedium);
	}

	public override void OnBackButton()
	{
		MenuContainer.Instance.AddContent(MenuLeaderboard.Create(LeaderboardType.showroomNbCars, "txt_navigationLeaderboard"), WidgetTabsBar.Tabs.none, true);
	}

	public MenuFriendsShowroom Setup(ShowroomInventory cars, string friendsName)
	{
		_friendsName = friendsName;
		MetroWidget widgetCarInventory = CreateCarInventory(cars);

		Add(widgetCarInventory);
		return this;
	}

	private MetroWidget CreateCarInventory(ShowroomInventory cars)
	{
		WidgetCarShowroomInventory widgetCarInventory = WidgetCarShowroomInventory.Create(cars);
		widgetCarInventory.ChangeStyle(MetroStyle.FramedLayout);
		return widgetCarInventory;
	}
}
