/*
 * Shows one game-mode event's details: a header built from its config visuals, a payout table and,
 * once the player is registered in the event's group, a group leaderboard, switched by two tabs,
 * plus an optional special offer and an action button. Setup builds the fixed frame and then calls
 * UpdateContent, which rebuilds the payout, leaderboard and button widgets. UpdateContent runs
 * again when the event's hash changes, when a countdown flips the event to active, or when
 * registration succeeds. ChangeContent only toggles which of the rebuilt payout and leaderboard
 * widgets is active, so it needs UpdateContent to have run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuEventInfo : MenuContent
{
	private GameModeEvent _gme;
	private GameModeConfig _gmc;
	private MetroButton _payoutTab;
	private MetroButton _leaderboardTab;
	private MetroSpacer _content;
	private MetroSpacer _buttons;
	private MetroWidget _payout;
	private MetroWidget _leaderboards;
	private MetroWidget _specialOffer;
	private MetroWidget _layout;
	/// <summary>
	/// Hash of the event at the last rebuild; OnGameModeChange compares against it so notifications
	/// that leave the event unchanged cause no rebuild.
	/// </summary>
	private int _previousHash;
	/// <summary>
	/// Which tab is shown; it starts false, so payout is the default until UpdateContent or a tab
	/// click switches it.
	/// </summary>
	private bool _showLeaderboards;
	/// <summary>
	/// Copy of the event's active flag taken at Setup; OnTimerExpired flips it to tell a start
	/// countdown from an end countdown.
	/// </summary>
	private bool _isActive;

	public MenuEventInfo()
		: base()
	{
	}

	public static MenuEventInfo Create(GameModeEvent gme, GameModeConfig gmc)
	{
		GameObject go = new GameObject("MenuEventInfo");
		return go.AddComponent<MenuEventInfo>().Setup(gme, gmc);
	}

	public override MetroWidget Navigation()
	{
		return TitleWithBackButton(_gmc.Visuals.Title, navigationSkin: MenuSkin.FontDefault);
	}

	public override void OnBackButton()
	{
		MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.events);
	}

	void OnDisable()
	{
		if (AutoSingleton<GameStateRemoteSyncManager>.IsCreated())
		{
			_gme.RemoveChangeListener(OnGameModeChange);
		}
	}

	public MenuEventInfo Setup(GameModeEvent gme, GameModeConfig gmc)
	{
		_gme = gme;
		_gmc = gmc;
		// Paired with the listener removal in OnDisable.
		_gme.AddChangeListener(OnGameModeChange);
		_previousHash = _gme.GetHashCode();
		_isActive = _gme.IsActive;
		MetroLayout layout = MetroLayout.Create(Direction.vertical);
		Add(layout);

		_layout = MetroLayout.Create(Direction.vertical);
		_layout.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Header));
		_layout.SetPadding(0.05f, 0);
		layout.Add(_layout);

		MetroWidget widgetHeader = CreateHeader();
		widgetHeader.SetPadding(0.2f);
		widgetHeader.SetFixedSize(1.4f);
		_layout.Add(widgetHeader);

		//Payout / Leaderboard Toggle
		MetroLayout tabsLayout = MetroLayout.Create(Direction.horizontal);
		tabsLayout.SetFixedSize(1f);
		_layout.Add(tabsLayout);
		_payoutTab = MetroButton.Create("txt_menuEventInfoPayout");
		_payoutTab.SetPadding(0.2f);
		_payoutTab.OnButtonClicked += () => { ChangeContent(false); };
		tabsLayout.Add(_payoutTab);
		_leaderboardTab = MetroButton.Create("txt_menuEventInfoLeaderboard");
		_leaderboardTab.SetPadding(0.2f);
		// The leaderboard tab starts disabled with no click handler; UpdateContent swaps in a
		// clickable button once the player is registered.
		_leaderboardTab.enabled = false;
		_leaderboardTab.ChangeStyle(MetroStyle.ButtonDisabled);
		tabsLayout.Add(_leaderboardTab);

		_content = MetroSpacer.Create();
		_layout.Add(_content);

		// try create event special offer widget
		SpecialOfferHelper.TryActivateSpecialOffer(_gme.ModeID);
		_specialOffer = CreateOfferWidget();
		if (_specialOffer != null)
		{
			_layout.Add(_specialOffer);
		}

		_buttons = MetroSpacer.Create();
		_buttons.SetPadding(0.2f);
		_buttons.SetFixedSize(1f);
		_layout.Add(_buttons);

		layout.Add(MetroSpacer.Create().SetFixedSize(0.1f));

		// UpdateContent must run before ChangeContent, which reads _payout; the forced call
		// applies tab colours even when the flag already matches.
		UpdateContent();
		ChangeContent(_gme.Group.IsPlayerRegistered, true);

		return this;
	}

	void OnGameModeChange(GameModeEvent gme, object context)
	{
		if (gme.GetHashCode() != _previousHash)
		{
			_previousHash = gme.GetHashCode();
			UpdateContent();
		}

	}

	/// <summary>
	/// Switches tabs by toggling the visibility and tint of the existing widgets; nothing is
	/// rebuilt. Without force, a click on the tab already shown does nothing. The leaderboard half
	/// is skipped until a leaderboard widget exists.
	/// </summary>
	private void ChangeContent(bool showLeaderboards, bool force = false)
	{
		if (_showLeaderboards != showLeaderboards || force)
		{
			_showLeaderboards = showLeaderboards;
			_payoutTab.SetColor(!_showLeaderboards ? Color.white : MetroSkin.SemiTransparent);
			_payout.SetActive(!_showLeaderboards);
			if (_leaderboards != null)
			{
				_leaderboardTab.SetColor(_showLeaderboards ? Color.white : MetroSkin.SemiTransparent);
				_leaderboards.SetActive(_showLeaderboards);
			}
		}
	}


	private MetroWidget CreateOfferWidget()
	{
		return SpecialOfferHelper.CreateSpecialOfferWidget(_gme.ModeID, RefreshSpecialOffer);
	}


	/// <summary>
	/// Callback from the special-offer helper: builds a fresh offer widget and reconciles it with
	/// the old one (replace it, remove it, or insert the new one at the top of the layout when
	/// there was none), then reflows the layout.
	/// </summary>
	private void RefreshSpecialOffer(SpecialOffer offer)
	{
		MetroWidget newWidgetSpecialOffer = CreateOfferWidget();

		if (_specialOffer != null)
		{
			if (newWidgetSpecialOffer != null)
			{
				_specialOffer
					.Replace(newWidgetSpecialOffer)
					.Destroy();
			}
			else
			{
				_specialOffer
					.Remove()
					.Destroy();
			}
		}
		else if (newWidgetSpecialOffer != null)
		{
			_layout.Insert(index: 0, widget: newWidgetSpecialOffer);
		}

		_specialOffer = newWidgetSpecialOffer;
		_layout.Reflow();
		_layout.RefreshVisibility();

	}


	/// <summary>
	/// Rebuilds the payout table, the leaderboard when the player is registered, and the action
	/// button from the event's current state, keeping the tab choice. Unregistered players are
	/// forced back to the payout view.
	/// </summary>
	private void UpdateContent()
	{
		_content.Clear();

		_payout = CreatePayoutLayout();
		_payout.SetActive(!_showLeaderboards);
		_content.Add(_payout);
		if (_gme.Group.IsPlayerRegistered)
		{
			_leaderboards = CreateLeaderboardLayout();
			_leaderboards.SetActive(_showLeaderboards);
			_content.Add(_leaderboards);
			// First rebuild after registration: the disabled placeholder tab is replaced by a
			// clickable button and the view jumps to the leaderboard. Later rebuilds skip this
			// because the tab is then enabled.
			if (!_showLeaderboards && !_leaderboardTab.enabled)
			{
				MetroButton leaderboardsButton = MetroButton.Create("txt_menuEventInfoLeaderboard");
				leaderboardsButton.SetPadding(0.2f);
				leaderboardsButton.OnButtonClicked += () => { ChangeContent(true); };
				_leaderboardTab.Replace(leaderboardsButton).Destroy();
				_leaderboardTab = leaderboardsButton;
				_leaderboardTab.enabled = true;
				ChangeContent(true);
			}
		}
		else
		{
			_showLeaderboards = false;
		}

		_buttons.Clear();
		MetroWidget actionButton = CreateActionButton();
		if (actionButton != null)
		{
			_buttons.Add(actionButton);
		}

		_content.Reflow();
		_buttons.Reflow();
		_content.RefreshVisibility();
	}

	private MetroWidget CreateHeader()
	{
		MetroLayout layout = MetroLayout.Create(Direction.horizontal);
		layout.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9HeaderWhite));

		// The icon loads from the config URL, cached for the mode's icon TTL, with the
		// unknown-icon sprite as fallback.
		MetroPng logo = MetroPng.CreateFromUrl(_gmc.Visuals.IconURL, GameModeVisuals.ICON_CACHE_TTL_IN_SECONDS, MenuSpriteID.ICONUNKNOWN);
		logo.SetPadding(0.1f);
		logo.SetStretched(MetroStretch.fullRatio);
		logo.SetMass(2f);
		layout.Add(logo);

		MetroLayout labels = MetroLayout.Create(Direction.vertical);
		labels.SetPadding(0.2f);
		labels.SetMass(8f);
		layout.Add(labels);

		MetroLabel subtitle = MetroLabel.Create("<color=yellow>" + _gmc.Visuals.SubTitle.Localize() + "</color>");
		subtitle.SetAlignment(MetroAlign.Left);
		subtitle.SetFont(MenuSkin.FontSmall);

		labels.Add(subtitle);
		MetroLabel description = MetroLabel.Create(_gmc.Visuals.Description.Localize().Wrap(46));
		description.SetFont(MenuSkin.FontSmall);
		description.SetAlignment(MetroAlign.Left);
		description.SetMass(5f);
		labels.Add(description);

		return layout;
	}

	private MetroWidget CreateLine(MetroWidget left, MetroWidget right)
	{
		MetroLayout layout = MetroLayout.Create(Direction.horizontal);
		layout.SetFixedSize(0.49f);

		layout.Add(left);
		layout.Add(right);
		return layout;
	}

	private MetroWidget CreatePayoutLayout()
	{
		MetroLayout layout = MetroLayout.Create(Direction.vertical);
		layout.SetPadding(0.1f);


		MetroSpacer frameSpacer = MetroSpacer.Create(10);
		frameSpacer.SetPadding(0.1f);
		frameSpacer.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9PopupFrame));
		layout.Add(frameSpacer);

		MetroViewport viewport = MetroViewport.Create(11);
		viewport.SetPadding(0.1f, 0.15f);
		frameSpacer.Add(viewport);

		MetroSlider slider = MetroSlider.Create(Direction.vertical, 10, false);
		viewport.Add(slider);

		MetroLayout rewards = MetroLayout.Create(Direction.vertical);
		slider.Add(rewards);
		// First row states the group's maximum size and the next is the column header; these two
		// rows are the +2 in the final height.
		rewards.Add(MetroLabel.Create(string.Format(MetroLocalization.GetLocalizedString("txt_widgetEventSize"),
			_gme.Group.MaxGroupSize)));
		//header
		rewards.Add(CreateLine(MetroLabel.Create("txt_menuEventInfoRank"), MetroLabel.Create("txt_menuEventInfoReward")));

		int lineCount = 0;
		foreach (GameModeEventGroupReward reward in _gme.Group.Rewards)
		{
			// Rewards whose recipe does not parse are skipped and not counted in lineCount.
			List<Reward> rewardInfo = Reward.ParseReward(reward.RewardRecipe);
			if (rewardInfo != null)
			{
				lineCount++;
				// Rank text: start 3 with end 3 gives "3", start 4 with end 10 gives "4-10", and a
				// negative end marks an open range, so start 11 gives "11+".
				string rank = reward.StartPosition.ToString();
				if (reward.EndPosition < 0)
				{
					rank += "+";
				}
				else if (reward.EndPosition != reward.StartPosition)
				{
					rank += "-" + reward.EndPosition;
				}
				MetroWidget rankWidget = MetroLabel.Create(rank).SetFont(MenuSkin.FontSmall);

				MetroLayout rewardLayout = MetroLayout.Create(Direction.horizontal);
				foreach (Reward stat in rewardInfo)
				{
					if (stat.ContainsLoot())
					{
						rewardLayout.Add(MetroWidgetInventory.Create(stat.Loot, 0.45f, Direction.horizontal, MenuSkin.FontSmall, false, false));
					}
					else if (stat.ContainsCar())
					{
						// A car reward inside a container shows the container icon instead of the
						// car.
						if (stat.ContainerType == ContainerType.none)
						{
							rewardLayout.Add(WidgetIconCar.Create(stat.Car, false, 0.15f));
						}
						else
						{
							rewardLayout.Add(WidgetContainer.CreateContainerIcon(stat.ContainerType, 0.15f));
						}
					}
					else
					{
						// Unsupported reward types keep an empty slot in the row and log a
						// warning.
						rewardLayout.Add(MetroSpacer.Create());
						Debug.LogWarning("Reward type not supported");
					}
				}

				rewards.Add(CreateLine(rankWidget, rewardLayout));
			}

		}
		// Each row is 0.5 high, including the two leading rows: three parsed rewards give 0.5 * (3
		// + 2) = 2.5.
		rewards.SetFixedSize(0.5f * (lineCount + 2));

		layout.Add(CreateTimer());

		return layout;
	}

	/// <summary>
	/// Both the payout and the leaderboard layouts create one of these timers, and each reports
	/// expiry and invalidation back here.
	/// </summary>
	private MetroWidget CreateTimer()
	{
		var widgetTimerEvent = WidgetTimerEvent.Create(_gme, MenuSkin.FontDefault, MetroAlign.Center);
		widgetTimerEvent.OnEventExpiration += OnTimerExpired;
		widgetTimerEvent.OnEventInvalidated += OnTimerInvalidated;
		return widgetTimerEvent;
	}

	private void OnTimerExpired()
	{
		// When the countdown of a not-yet-active event expires, the event has started, so the
		// content is rebuilt to show the play or register state. When an active event's countdown
		// expires, the menu returns to the events tab.
		if (!_isActive)
		{
			_isActive = true;
			UpdateContent();
		}
		else
		{
			_isActive = false;
			OnBackButton();
		}
	}

	private void OnTimerInvalidated()
	{
		OnBackButton();
	}

	private MetroWidget CreateLeaderboardLayout()
	{
		MetroLayout layout = MetroLayout.Create(Direction.vertical);
		layout.SetPadding(0.1f);
		// Uses the first score data configured for the mode, so that list must be non-empty.
		layout.Add(WidgetLeaderboard.Create(_gme, Databases.GameModeDB.GetScoreDatas(_gmc)[0], WidgetLeaderboardType.group, Direction.vertical, false).SetMass(10));
		layout.Add(CreateTimer());
		return layout;
	}

	/// <summary>
	/// Returns null for events that are neither active nor upcoming, and then no button is added.
	/// </summary>
	private MetroWidget CreateActionButton()
	{
		MetroButton register = null;
		if (_gme.IsActive || _gme.IsNotStarted)
		{
			register = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontBig));
			// Active events always get an enabled button; an upcoming one is enabled only until
			// the player has asked to be notified.
			register.enabled = _gme.IsActive || !AutoSingleton<GameStateLocalManager>.Instance.State.Profile.WillNotifyForEventID(_gme.EventID);
			register.ButtonReleasedSound = ButtonReleasedSound.play;

			MetroLayout layout = MetroLayout.Create(Direction.horizontal);

			register.Add(layout);
			// Label: upcoming and enabled gives notify, upcoming and disabled gives
			// will-be-notified, active and registered gives play, active and unregistered gives
			// register.
			MetroLabel label = MetroLabel.Create(!_gme.IsActive ? (register.enabled ? "txt_menuEventInfoNotify" : "txt_menuEventInfoWillBeNotified") : (_gme.Group.IsPlayerRegistered ? "txt_menuEventInfoPlay" : "txt_menuEventInfoRegister"));
			label.SetMass(2f);
			layout.Add(label);

			if (!register.enabled)
			{
				register.ChangeStyle(MetroStyle.ButtonDisabled);
			}

			// Join price items are shown only on the register button.
			if (_gme.IsActive && !_gme.Group.IsPlayerRegistered)
			{
				foreach (LootItemAmount lootItemAmount in _gmc.Requirements.JoinPrice)
				{
					layout.Add(MetroWidgetInventory.Create(lootItemAmount, 0.75f, Direction.horizontal, true, false));
				}
			}

			register.OnButtonClicked += () =>
			{
				// The branch is chosen from the event's state at click time, not at creation.
				if (!_gme.IsActive)
				{
					AutoSingleton<GameStateLocalManager>.Instance.State.Profile.AddNotifyEventID(_gme.EventID);
					register.enabled = false;
					register.ChangeStyle(MetroStyle.ButtonDisabled);
					label.SetText("txt_menuEventInfoWillBeNotified");

				}
				else if (_gme.Group.IsPlayerRegistered)
				{
					MenuContainer.Instance.AddContent(MenuEventGarage.Create(_gme, _gmc), WidgetTabsBar.Tabs.none, true);
				}
				else
				{
					// On success the content is rebuilt and one registration event is sent per
					// join price item; on failure the menu returns to the events tab.
					Action registerAction = () => MenuGameHelper.TryGameRegister(_gme, _gmc,
						() =>
						{
							UpdateContent();
							foreach (LootItemAmount lootItemAmount in _gmc.Requirements.JoinPrice)
							{
								GameEvents.OnGameModeEventRegistration(lootItemAmount, _gme);
							}
						},
						() => { MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.events); }
					);
					// An invalid body category means there is no car requirement. Otherwise a
					// player without a car of that category is warned first, and only the second
					// popup button (yes) goes on to register.
					if (_gmc.Requirements.BodyCategory == BodyCategory.invalid || AutoSingleton<CarManager>.Instance.HasCategoryCar(_gmc.Requirements.BodyCategory))
					{
						registerAction.Invoke();
					}
					else
					{
						MetroPopupAlert popup = MetroMenuPage.Create<MetroPopupAlert>().Setup(
							"txt_popupEventRegisterWarningTitle",
							"txt_popupEventRegisterWarningMsg",
							"txt_no", "txt_yes", false);

						popup.OnActionButton1Clicked += () => AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
						popup.OnActionButton2Clicked += () =>
						{
							AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
							registerAction.Invoke();
						};

						AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
					}
				}
			};
		}
		return register;
	}
}
