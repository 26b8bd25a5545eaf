/*
 * Builds the settings menu page: a framed, scrollable column of toggles for notifications, ghosts
 * and language, followed by a button that opens cloud settings. Create makes the GameObject and
 * adds the component, then calls Setup, which lays out the widgets. Each toggle callback writes
 * its new state straight into the PersistenceManager singleton. It then returns the widget to show
 * for that state. The language toggle also reloads the whole menu, but only when the language
 * actually changes.
 */
using UnityEngine;

public class MenuSettings : MenuContent
{
	static System.Action OnSetupComplete = null;

	////
	// MenuContent
	////
	public override MetroWidget Navigation()
	{
		return TitleWithBackButton("txt_menuSettings");
	}
	
	/// <summary>
	/// Back leaves settings by switching to the options tab.
	/// </summary>
	public override void OnBackButton()
	{
		MenuContainer.Instance.ChangeTab( WidgetTabsBar.Tabs.options );
	}

	////
	// Setup
	////
	public static MenuSettings Create()
	{
		GameObject go = new GameObject("MenuSettings");
		MenuSettings menuSettings = go.AddComponent<MenuSettings>();
		// Setup returns this, so Create hands back the fully built page.
		return menuSettings.Setup();
	}
	
	public MenuSettings Setup()
	{
		MetroLayout rootLayout = MetroLayout.Create(Direction.vertical);
		Add(rootLayout);
		
		MetroLayout layout = MetroLayout.Create(Direction.vertical);
		layout.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Header));
		layout.SetPadding(0.1f, 0);
		rootLayout.Add(layout);
		
		// The spacer is added to the root after the framed layout, so the fixed gap sits below the
		// frame.
		rootLayout.Add(MetroSpacer.Create().SetFixedSize(0.1f));
		
		MetroViewport viewport = MetroViewport.Create(14);
		viewport.SetPadding(0, 0.075f);
		layout.Add(viewport);
		
		MetroSlider slider = MetroSlider.Create(Direction.vertical, 8.5f, false);
		viewport.Add(slider);

		// Enable and disable notifications
		PersistenceManager pm = AutoSingleton<PersistenceManager>.Instance;
		// The callback gets the new state, stores it and builds the matching on/off button widget.
		// pm is captured once, so every later click writes to that same instance.
		System.Func<bool,bool,MetroWidget> onNotificationToggle = delegate(bool on, bool state)
		{
			pm.UseNotifications = state;
			return MenuOptions.CreateOnOffButtonLayout(state, state ? "txt_menuOptionsON" : "txt_menuOptionsOFF");
		};
		MetroLayout notificationLayout = MenuOptions.CreateToggleWidget(MenuSpriteID.ICONNOTIFICATIONS, MenuSpriteID.ICONNOTIFICATIONSOFF, "txt_menuOptionsNotifications", pm.UseNotifications, true, onNotificationToggle);
		slider.Add(notificationLayout);
		
		// Enable and disable ghosts
		System.Func<bool,bool,MetroWidget> onGhostToggle = delegate(bool on, bool state)
		{
			pm.GhostEnabled = state;
			return MenuOptions.CreateOnOffButtonLayout(state, state ? "txt_menuOptionsON" : "txt_menuOptionsOFF");
		};
		MetroLayout layoutGhostToggle = MenuOptions.CreateToggleWidget(MenuSpriteID.ICONGHOSTS, MenuSpriteID.ICONGHOSTSOFF, "txt_menuOptionsGhost", pm.GhostEnabled, true, onGhostToggle);
		slider.Add(layoutGhostToggle);

		// Language switcher, reloads the menu in the new language
		System.Func<bool,bool,MetroWidget> onLanguageToggle = delegate(bool on, bool english)
		{
			Language lang = english ? Language.english : Language.french;
			// Only a real change triggers a reload; picking the current language just redraws the
			// button. Example: with French stored, choosing English stores english, reloads the
			// menu and then reopens the options tab.
			if (pm.Language != lang)
			{
				pm.Language = lang;
				AutoSingleton<LoadingManager>.Instance.Load(new LoadConfigMenu(delegate () {
					// reopen the options tab once the menu is loaded
					MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.options);
				}));
			}
			// The state passed is always true, so the button looks active in either language; only
			// its label differs.
			return MenuOptions.CreateOnOffButtonLayout(true, english ? "txt_menuOptionsEnglish" : "txt_menuOptionsFrench");
		};
		MetroLayout layoutLanguageToggle = MenuOptions.CreateToggleWidget(MenuSpriteID.ICONENGLISH, MenuSpriteID.ICONFRENCH, "txt_menuOptionsLanguage", pm.Language == Language.english, false, onLanguageToggle);
		slider.Add(layoutLanguageToggle);
		
		WidgetIconButton cloudButton = WidgetIconButton.Create(new MetroStyleMenuButtonPadded(0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium), "txt_accountCloudSettings", MenuSpriteID.ICONCLOUD, 1f);
		cloudButton.OnButtonClicked += delegate() {
			// Cloud settings are added as new content under the options tab.
			MenuContainer.Instance.AddContent( MenuCloudSettings.Create(), WidgetTabsBar.Tabs.options, true );
		};
		slider.Add(cloudButton);

		return this;
	}
}
