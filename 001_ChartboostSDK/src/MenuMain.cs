/*
 * Builds the main menu page on start: a status bar above a content column with a Facebook login
 * button, an options button and a play button. The Facebook button is shown only when the user is
 * neither logged in nor logging in. This is checked at start and again each time the page regains
 * focus.
 */
using UnityEngine;

// Manage main menu of the game
public class MenuMain : MetroMenuPage
{
	private MetroButton _facebookButton;
	
	protected override void OnStart ()
	{
		MetroLayout layout = MetroLayout.Create(Direction.vertical);
		Add (layout);
		
		
		MenuStatusBar statusBar = MenuStatusBar.Create(true);
		layout.Add (statusBar);
		
		//create content
		MetroLayout contentLayout = MetroLayout.Create(Direction.vertical);
		contentLayout.SetMass(14);
		layout.Add (contentLayout);
		
		MetroSpacer spacer1 = MetroSpacer.Create();
		spacer1.SetMass(7);
		contentLayout.Add (spacer1);
		
		
		//Facebook
		_facebookButton = WidgetIconButton.Create ("txt_menuLogin", MenuSkin.ColorButtonBlue, MenuSpriteID.ICONFACEBOOK, 1, MenuSkin.FontBig);
		_facebookButton.SetPadding(1f, 0.05f);
		contentLayout.Add (_facebookButton);
		
		_facebookButton.OnButtonClicked += ()=>
		{
			// The button is not hidden here. It disappears on the next focus check, once the login
			// state reports logged in or logging in.
			AutoSingleton<SocialLoginFacebook>.Instance.Login(null, null);
		};
		
		RefreshFacebookButtonVisibility();

		//Options
		MetroButton optionsBtn = MetroButton.Create (new MetroStyleMenuButtonPadded(MenuSkin.ColorButtonYellow, MenuSkin.FontBig), "txt_menuOptions");
		contentLayout.Add (optionsBtn);
		
		optionsBtn.OnButtonClicked += () =>
		{
		};
		
		//Play
		MetroButton playBtn = MetroButton.Create (new MetroStyleMenuButtonPadded(MenuSkin.ColorButtonRed, MenuSkin.FontBig), "txt_menuMainPlay");
		contentLayout.Add (playBtn);
		
		playBtn.OnButtonClicked += () =>
		{
		};
		
		PrefabSingleton<GameSoundManager>.Instance.RefreshVolumes();
		
		base.OnStart ();
	}
	
	public override void OnFocus ()
	{
		RefreshFacebookButtonVisibility();
		base.OnFocus ();
	}
	
	private void RefreshFacebookButtonVisibility()
	{
		// A login in progress also hides the button, so it cannot be pressed twice while waiting.
		if(!AutoSingleton<SocialLoginFacebook>.Instance.IsLoggedIn() && !AutoSingleton<SocialLoginFacebook>.Instance.IsLoggingIn())
		{
			this.ShowFacebookButton();
		}
		else
		{
			this.HideFacebookButton();
		}
	}

	private void ShowFacebookButton()
	{
		// Skips the call when the button has not been built.
		if(_facebookButton != null)
			_facebookButton.SetActive(true);
	}
	
	private void HideFacebookButton()
	{
		if(_facebookButton != null)
			 _facebookButton.SetActive(false);
	}
}
