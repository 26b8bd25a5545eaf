/*
 * Builds the top status bar. It has the player picture, XP and username on the left, optional
 * mailbox and missions buttons, and then energy, gold and bucks bars with an optional add-gold
 * button. Both Create overloads end in Setup; the parameterless one reads the current level and
 * loot amounts from singletons. While enabled, social login, logout and session identity events
 * replace the picture and username. Every click handler checks _enableClick, which SetEnableClick
 * sets, so the bar can be shown without reacting to taps.
 */
using System;
using UnityEngine;

public class MenuStatusBar : MetroWidget {
	/// <summary>
	/// These are publicly readable so other code can reach the XP, bucks and gold widgets; only
	/// Setup assigns them.
	/// </summary>
	public WidgetPlayerXP XPWidget { get; private set; }
	public MetroWidgetInventory BucksWidget { get; private set; }
	public MetroWidgetInventory GoldWidget { get; private set; }

	private MetroWidget _userPictureWidget;
	private MetroLabel _usernameLabel;
	/// <summary>
	/// The flag starts true, so buttons respond until SetEnableClick(false) is called.
	/// </summary>
	private bool _enableClick = true;

	#region Create and setup

	/// <summary>
	/// Gold and bucks are read from the profile's loot inventory at creation time and passed to
	/// Setup as starting amounts.
	/// </summary>
	public static MenuStatusBar Create(bool showButtons = true)	{
		GameObject go = new GameObject("Status Bar");
		return go.AddComponent<MenuStatusBar>().Setup(
			AutoSingleton<PlayerLevelManager>.Instance.Current,
			AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.GetAmount(LootItemFactory.LOOT_BUCK),
			AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.GetAmount(LootItemFactory.LOOT_GOLD),
			showButtons
		);
	}

	public static MenuStatusBar Create(PlayerLevel level, int bucksAmount, int goldAmount, bool showButtons = true) {
		GameObject go = new GameObject("Status Bar");
		return go.AddComponent<MenuStatusBar>().Setup(level, bucksAmount, goldAmount, showButtons);
	}

	public MenuStatusBar Setup(PlayerLevel level, int bucksAmount, int goldAmount, bool showButtons) {
		MetroLayout layout = MetroLayout.Create(MetroStyle.StatusBar, Direction.horizontal);
		Add(layout);

		MetroLayout playerInfoLayout = MetroLayout.Create(Direction.horizontal);
		// Along the bar, the masses are 21 for player info, 12 for the middle (6 + 6 buttons or
		// one spacer), and 24 for player data.
		playerInfoLayout.SetMass(21f);
		layout.Add(playerInfoLayout);

		// Picture
		_userPictureWidget = CreatePlayerPicture();

		playerInfoLayout.Add(_userPictureWidget);

		MetroLayout textColumn = MetroLayout.Create(Direction.vertical);
		// Inside the player row, the text column has mass 4 next to the picture.
		textColumn.SetMass(4f);
		playerInfoLayout.Add(textColumn);

		// Player level widget
		XPWidget = WidgetPlayerXP.Create(level);
		XPWidget.SetPadding(0f, 0.05f);
		// The text column is split by masses 15 for XP, 8 for the username, and 2 for the trailing
		// spacer.
		XPWidget.SetMass(15f);
		textColumn.Add(XPWidget);

		// Username
		_usernameLabel = MetroLabel.Create(GetUsername());
		textColumn.Add(_usernameLabel);
		_usernameLabel.SetAlignment(MetroAlign.Left).SetMass(8f);

		// Add a little spacer, the spacer is taller than the username
		// Such that it's aligned with the bottom of the username
		textColumn.Add(MetroSpacer.Create(2f));
		

		// Extra button

		if (showButtons) {
			// === Buttons ==
			WidgetButtonMailbox mailbox = WidgetButtonMailbox.Create(0.7f);
			mailbox.SetMass(6f);
			mailbox.OnButtonClicked += () => {
				if (_enableClick) {
					MenuContainer.Instance.AddContent(MenuMailbox.Create(), WidgetTabsBar.Tabs.none, true);
				}
			};
			// Without buttons, a mass-12 spacer takes the two buttons' share so the rest of the bar
			// does not shift.
			layout.Add(mailbox);
			MetroButton missions = WidgetIconButtonVertical.Create(MetroStyle.Transparent, "txt_menuMissionTitle", MenuSpriteID.ICONMISSIONS, 0.5f);
			missions.SetMass(6f);
			missions.OnButtonClicked += () => {
				if (_enableClick) {
					MenuContainer.Instance.AddContent(MenuMissions.Create(), WidgetTabsBar.Tabs.none, true);
				}
			};
			layout.Add(missions);
		} else {
			// spacer
			layout.Add(MetroSpacer.Create(12f));
		}
		
		// Player data
		MetroLayout playerDataLayout = MetroLayout.Create(Direction.horizontal);
		playerDataLayout.SetMass(24f);
		layout.Add(playerDataLayout);

		// Energy stuff
		WidgetEnergy widgetEnergy = WidgetEnergy.Create(LootItemFactory.Create(LootItemFactory.LOOT_GAS));
		widgetEnergy.SetPadding(0.1f, 0.05f);
		playerDataLayout.Add(widgetEnergy);
		// The energy widget gets a click action only when buttons are shown. Otherwise it displays
		// without one.
		if (showButtons) {
			widgetEnergy.SetClickAction(() => {
				if (_enableClick) {
					MenuContainer.Instance.AddContent(MenuShopProducts.Create("gas"), WidgetTabsBar.Tabs.shop, true);
				}
			});
		}

		MetroLayout layoutCash = MetroLayout.Create(Direction.horizontal);
		playerDataLayout.Add(layoutCash);
		

		// Money stuff
		MetroLayout layoutMoney = MetroLayout.Create(Direction.vertical);
		layoutMoney.SetMass(2f);
		layoutMoney.SetPadding(0f, 0.1f);
		layoutCash.Add(layoutMoney);

		// Add filler gold widget
		MetroSpacer spacerGold = MetroSpacer.Create();
		spacerGold.SetPadding(0.02f, 0.1f);
		layoutMoney.Add(spacerGold);

		MetroIcon barGold = MetroIcon.Create(MenuSpriteID.BARYELLOW, 1f);
		barGold.SetStretched(MetroStretch.full);
		spacerGold.Add( barGold );

		// Now add gold widget
		GoldWidget  = MetroWidgetInventory.Create(new LootItemAmount(LootItemFactory.LOOT_GOLD, goldAmount), 0.35f, Direction.horizontal, MenuSkin.FontSmall, false, true);
		GoldWidget.EnableRefreshOnInventoryChange();
		GoldWidget.SetPadding(0.12f);
		barGold.Add (GoldWidget);

		// Add bucks widget
		MetroSpacer spacerBucks = MetroSpacer.Create();
		spacerBucks.SetPadding(0.02f, 0.1f);
		layoutMoney.Add(spacerBucks);

		MetroIcon barBucks = MetroIcon.Create(MenuSpriteID.BARGREEN, 1f);
		barBucks.SetStretched(MetroStretch.full);
		spacerBucks.Add( barBucks );

		BucksWidget = MetroWidgetInventory.Create(new LootItemAmount(LootItemFactory.LOOT_BUCK, bucksAmount), 0.35f, Direction.horizontal, MenuSkin.FontSmall, false, true);
		BucksWidget.EnableRefreshOnInventoryChange();
		BucksWidget.SetPadding(0.12f);
		barBucks.Add (BucksWidget);

		if (showButtons) {
			// The add button sits in a pivot with Z offset −1, unlike the other widgets, which are
			// added to layouts directly.
			MetroPivot buttonAddGold = MetroPivot.Create( new Vector3(0, 0, -1) );
			layoutCash.Add(buttonAddGold);

			MetroButton addButton = MetroButton.Create((new MetroStyleMenuButton(MenuSkin.ColorButtonBlue, MenuSkin.FontDefault)));
			// Square keeps the add button's width equal to its height.
			addButton.SetConstraint(MetroConstraint.Square);
			addButton.OnButtonClicked += () => {
				if (_enableClick) {
					MenuContainer.Instance.AddContent(MenuShopProducts.Create("gold"), WidgetTabsBar.Tabs.shop, true);
				}
			};
			buttonAddGold.Add(addButton);
			addButton.SetPadding(0f);
			
			MetroIcon addIcon = MetroIcon.Create(MenuSpriteID.ICONADD, 1f);
			addButton.Add(addIcon);
		} else {
			// Without buttons, a plain spacer takes the add button's slot in layoutCash.
			layoutCash.Add(MetroSpacer.Create());
		}
		return this;
	}

	private MetroWidget CreateLootItemLayout(string resName, int n) {
		MetroGlue layout = MetroGlue.Create(Direction.horizontal);
		MetroIcon icon = MetroIcon.Create(UnityEngine.Object.Instantiate(Resources.Load(resName), Vector3.zero, Quaternion.identity) as GameObject, 2f);
		icon.SetOffset(new Vector2(0, 0.1f));
		layout.Add(icon);
		MetroWidget label = MetroLabel.Create( n.ToString()).SetFont(MenuSkin.FontMedium);
		layout.Add(label);

		return layout;
	}
	#endregion

	#region Component

	/// <summary>
	/// Each subscription here has a matching removal in OnDisable, so a disabled bar receives no
	/// login or identity events.
	/// </summary>
	void OnEnable() {
		SocialManager.OnLoginEvent += OnSocialLogin;
		SocialManager.OnLogoutEvent += OnSocialLogout;
		BackendSessionManager.SessionIdentityUpdatedEvent += SessionIdentityUpdated;
	}
	
	void OnDisable() {
		SocialManager.OnLoginEvent -= OnSocialLogin;
		SocialManager.OnLogoutEvent -= OnSocialLogout;
		BackendSessionManager.SessionIdentityUpdatedEvent -= SessionIdentityUpdated;
	}

	private void OnSocialLogin(SocialPlatformType platform, ISocialLogin login) {
		RefreshUserInfo();
	}

	private void OnSocialLogout(SocialPlatformType platform, ISocialLogin login) {
		RefreshUserInfo();
	}

	private void SessionIdentityUpdated(Identity identity) {
		RefreshUserInfo();
	}

	/// <summary>
	/// The label text is updated in place, but the picture widget is rebuilt and swapped. Replace
	/// returns the old widget, which is destroyed. The new widget and then its parent are reflowed
	/// so the layout sizes it.
	/// </summary>
	private void RefreshUserInfo() {
		_usernameLabel.SetText(GetUsername());
		MetroWidget newPicture = CreatePlayerPicture();
		_userPictureWidget.Replace(newPicture).Destroy();
		_userPictureWidget = newPicture;
		_userPictureWidget.Reflow();
		_userPictureWidget.Parent.Reflow();
	}

	private MetroWidget CreatePlayerPicture() {
		MetroWidget result = WidgetPlayerPicture.Create(GetPictureUrl(), MetroStretch.fullRatio);
		// The fixed size of 0.70 and padding of 0.1 are applied here so the first picture and
		// every rebuilt one match.
		result.SetFixedSize(0.70f);
		result.SetPadding(0.1f);
		return result;
	}
	
	/// <summary>
	/// This runs every frame while the bar is active, so the urgent-message check happens
	/// continuously.
	/// </summary>
	public void Update() {
		PopupMailMessage.ShowUrgentMessageIfNeeded();
	}
	#endregion

	#region Others
	public void SetEnableClick(bool enableClick) {
		_enableClick = enableClick;
	}

	private string GetUsername() {
		// The logged-in name is cut to 13 characters so it fits the username label.
		return GameSocialHelper.GetLoggedUserName().Trunc(13);
	}
	private string GetPictureUrl() {
		return GameSocialHelper.GetLoggedUserPictureUrl();
	}
	#endregion
}
