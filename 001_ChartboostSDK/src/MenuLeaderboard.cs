/*
 * Shows a friends leaderboard for garage value or showroom car count inside a framed panel. A
 * Facebook login button and a Google Play leaderboard button sit below it. Create builds the game
 * object and calls Setup. While enabled, the page listens for social logins and hides the Facebook
 * button once a Facebook login arrives. The back button returns to the garage tab for garage value
 * and to the showroom tab for any other type.
 */
using UnityEngine;

public class MenuLeaderboard : MenuContent
{
	private MetroButton _facebookBtn;
	
	private LeaderboardType _type;
	private string _title;
	
	public override MetroWidget Navigation ()
	{
		return TitleWithBackButton(_title);
	}
	
	public override void OnBackButton ()
	{
		// Garage value returns to the garage tab, and every other type goes to the showroom.
		MenuContainer.Instance.ChangeTab (_type == LeaderboardType.garageValue ? WidgetTabsBar.Tabs.garage : WidgetTabsBar.Tabs.showroom);
	}
	
	public static MenuLeaderboard Create(LeaderboardType type, string title)
	{
		GameObject go = new GameObject ("MenuLeaderboard");
		return go.AddComponent<MenuLeaderboard> ().Setup(type, title);
	}
		
	private void OnEnable()
	{
		SocialManager.OnLoginEvent += OnSocialLogin;
	}
	
	private void OnDisable()
	{
		SocialManager.OnLoginEvent -= OnSocialLogin;
	}
	
	private void OnSocialLogin(SocialPlatformType platform, ISocialLogin login)
	{
		// Logins on other platforms are ignored. After hiding the button, the parent layout's
		// visibility is refreshed.
		if (platform == SocialPlatformType.facebook)
		{
			_facebookBtn.SetActive(false);
			_facebookBtn.Parent.RefreshVisibility();
		}
	}
	
	public MenuLeaderboard Setup (LeaderboardType type, string title)
	{
		//store the leaderboard type
		_type = type;
		_title = title;
		
		MetroLayout root = MetroLayout.Create(Direction.vertical);
		Add (root);
		
		MetroLayout bg = MetroLayout.Create(MetroStyle.FramedLayout, Direction.vertical);
		root.Add (bg);
		
		root.Add (MetroSpacer.Create().SetFixedSize(0.1f));
		
		//COntent
		bg.Add (WidgetLeaderboard.Create(GetWidgetType(type), Direction.vertical, true).SetPadding (0.2f));
		
		//Buttons layout
		MetroLayout buttonsLayout = MetroLayout.Create(Direction.horizontal);
		buttonsLayout.SetFixedSize(1);
		bg.Add (buttonsLayout);
		
		
		//Facebook button
		System.Action facebookClicked = () =>
		{
			//Facebook login is not supported by the tutorial
			if(!AutoSingleton<TutorialManager>.Instance.IsTutorialActive(TutorialType.crash))
			{
				// Login is called with null for both arguments. The button is hidden later by
				// OnSocialLogin, not by this call.
				AutoSingleton<SocialManager>.Instance.Facebook.GetLogin().Login(null, null);
			}
		};

		_facebookBtn = WidgetIconButton.Create(new MetroStyleMenuButtonPadded(0.5f, MenuSkin.ColorButtonBlue, MenuSkin.FontDefault), "txt_leaderboardFacebook".Localize().Wrap(18), MenuSpriteID.ICONFACEBOOK, 1, false);
		_facebookBtn.OnButtonClicked += facebookClicked;
		// Visible only while Facebook is not already logged in.
		_facebookBtn.SetActive(!AutoSingleton<SocialManager>.Instance.Facebook.GetLogin().IsLoggedIn());
		_facebookBtn.SetMass(3);
		buttonsLayout.Add (_facebookBtn);
		
		
		//Google Play button
		MetroButton googlePlayBtn = MetroButton.Create(MetroStyle.Transparent);
		googlePlayBtn.SetConstraint(MetroConstraint.Square);
		googlePlayBtn.Add(MetroIcon.Create(MenuSpriteID.ICONGOOGLEPLAY));
		googlePlayBtn.OnButtonClicked += () =>
		{
			// Opens the all-time Google Play leaderboard, whose id LeaderboardsManager looks up
			// from the same type given to Setup.
			PlayGameServices.showLeaderboard(LeaderboardsManager.GetId (SocialPlatformType.googlePlay, type), GPGLeaderboardTimeScope.AllTime);
		};
		buttonsLayout.Add (googlePlayBtn);
		
		bg.Add (MetroSpacer.Create().SetFixedSize(0.1f));
		return this;
	}
	
	/// <summary>
	/// Only garage value and showroom car count map to a widget type. Any other type logs a warning
	/// and yields invalid.
	/// </summary>
	private WidgetLeaderboardType GetWidgetType(LeaderboardType type)
	{
		WidgetLeaderboardType ret = WidgetLeaderboardType.invalid;
		switch (type)
		{
		case LeaderboardType.garageValue:
			ret = WidgetLeaderboardType.friendsGarage;
			break;
		case LeaderboardType.showroomNbCars:
			ret = WidgetLeaderboardType.friendsShowroom;
			break;
		default:
			Debug.LogWarning("Unsupported leaderboard type");
			break;
		}
		
		return ret;
	}
}
