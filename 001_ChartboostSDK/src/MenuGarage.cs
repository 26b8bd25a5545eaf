/*
 * Builds and keeps up to date the garage menu page: an optional special offer at the top, a header
 * with the car count and an add-slot button, the scrollable car inventory, and a footer with
 * garage value, a leaderboard button, an optional video-reward button and a random-car play
 * button. Setup builds the widgets once. Listeners added in OnEnable refresh the view on car
 * inventory changes, or set a dirty flag when the page is not on screen so that SetVisible
 * refreshes later. Clicking a car detaches the shared inventory widget and hands it to the car
 * info page, and SetVisible reattaches it on return. Random play uses the roadtrip event and
 * config read in Setup through MenuGameHelper.TryGameStart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class MenuGarage : MenuContent
{
    // ** Init variables

    private WidgetCarInventory _carInventoryLayout;
    /// <summary>
    /// Exists only while the sell tutorial is shown; it temporarily owns the inventory widget and
    /// is destroyed when a car is clicked.
    /// </summary>
    private WidgetTutorialPanel _tutorialWidget;
    private MetroLayout _layout;          // main layout
    private MetroPivot _pivotCarInventory;// contains car panels
    private MetroSpacer _rating;          // contains rating value
    private MetroWidget _specialOffer;         // contains special offer
    private MetroWidget _header;          // contains header value
    /// <summary>
    /// Counts garage reward videos across sessions; the next count is checked against the
    /// fixed-count list in OnVideoWatched.
    /// </summary>
    private PersistentInt _videoWatchCount;
    /// <summary>
    /// The roadtrip event and config read once in Setup; they drive the random-car play price shown
    /// on the button and the game started by PlayRandomCar.
    /// </summary>
    private GameModeEvent _gme;
    private GameModeConfig _gmc;

    // ** temporary values used if we leave this page to go edit a car

    private Vector3 _sliderPos;          // position of the car inventory slider
    /// <summary>
    /// Set when the inventory changed while the page was not shown, or when the inventory widget
    /// was reattached; SetVisible consumes it and refreshes once.
    /// </summary>
    private bool _isDirty;
    /// <summary>
    /// Guards against building the sell tutorial twice, since its check runs on every
    /// SetVisible(true).
    /// </summary>
    private bool _showingTutorial;

    // ** static methods

    public static MenuGarage Create()
    {
        // The GameObject name becomes this component's name, which later serves as the
        // special-offer key in CreateOfferWidget and OnAwake.
        GameObject go = new GameObject("MenuGarage");
        return go.AddComponent<MenuGarage>().Setup();
    }

    // ** overridden methods

    public override MetroWidget Navigation()
    {
        return null;
    }

    public override void OnBackButton()
    {

    }

    protected override void OnAwake()
    {
        // Nothing here runs during the shop tutorial. Otherwise a broken inventory with unverified
        // backend time shows the online tutorial instead of trying a special offer.
        if (!AutoSingleton<TutorialManager>.Instance.IsTutorialActive(TutorialType.shop))
        {
            if (AutoSingleton<CarManager>.Instance.IsInventoryBroken()
                && !AutoSingleton<BackendTime>.Instance.IsVerified())
            {
                this.YieldAndExecute(() =>
                {
                    AutoSingleton<TutorialManager>.Instance.MaybeShowTutorial(
                        TutorialType.online,
                        (bool normal) => { },
                        true);
                });
            }
            else
            {
                // We delay a bit the showing of the 'menuIcebox' PopupSpecialOffer to make sure
                // it doesn't appear before a potential Video Ad (notably triggered from a bonus chest)
                this.YieldAndExecute(() =>
                {
                    // The offer is activated before RefreshSpecialOffer rebuilds the widget, so a
                    // newly activated offer can appear at the top of the page.
                    SpecialOfferHelper.TryActivateSpecialOffer(name);
                    RefreshSpecialOffer();
                });
            }
        }

        base.OnAwake();
    }

    protected override void SetVisible(bool visible)
    {
        if (visible)
        {
            // Reattaches the inventory only if OnCarBtnClick or the tutorial took it away from the
            // pivot. It restores rows as capacity/5 rounded up (capacity 12 gives ceil(2.4) = 3),
            // rebinds this page's click action and the saved slider position, and marks the page
            // dirty so the contents are reloaded below.
            if (_carInventoryLayout != null &&
                _pivotCarInventory != null &&
                _carInventoryLayout.Parent != _pivotCarInventory)
            {
                _carInventoryLayout.gameObject.SetActive(true);
                _carInventoryLayout.SetMinRows(
                    Mathf.CeilToInt(AutoSingleton<CarManager>.Instance.GetCarInventoryCapacity() / 5f));
                _carInventoryLayout.ClearOverlays();
                _carInventoryLayout.EnableCarButtons();
                _carInventoryLayout.SetButtonAction(OnCarBtnClick);
                _carInventoryLayout.SetSliderPosition(_sliderPos);
                _carInventoryLayout.SetOverflowColorized(true);
                _carInventoryLayout.SetAddCarBtnShown(true);
                _pivotCarInventory.Add(_carInventoryLayout);
                _pivotCarInventory.Reflow();
                _isDirty = true;
            }

            if (_isDirty)
            {
                // The flag is cleared before refreshing, so a change raised during the refresh
                // sets it again instead of being lost.
                _isDirty = false;
                RefreshGarage();
            }

            // The header is rebuilt on every show, since car count and capacity may have changed
            // while the page was hidden.
            RefreshHeader();

            // The tutorial check is deferred. _showingTutorial keeps later shows from adding a
            // second tutorial panel.
            this.YieldAndExecute(() =>
            {
                if (AutoSingleton<TutorialManager>.Instance.IsTutorialActive(TutorialType.sellSequence)
                    && !_showingTutorial)
                {
                    ShowSellTutorial();
                    MenuContainer.Instance.SetTutorialMode(true);
                }
            });
        }

        base.SetVisible(visible);
    }

    public MenuGarage Setup()
    {
        // Both are fetched once; PlayRandomCar and the price icons in CreateButtons depend on them
        // being set before CreateButtons runs below.
        _gme = AutoSingleton<GameStateRemoteSyncManager>.Instance.State.GameModeEvents.GetWithModeID("roadtrip");
        _gmc = Databases.GameModeDB.GetRoadtripConfig();
        _videoWatchCount = new PersistentInt("menuGarageVideoWatchCount", 0);

        AutoSingleton<GameStateRemoteSyncManager>.Instance.Refresh();

        // setup page layout

        _layout = MetroLayout.Create(Direction.vertical);
        Add(_layout);

        // add special offer

        _specialOffer = CreateOfferWidget();
        // With no offer, nothing is added here; RefreshSpecialOffer can insert one at index 0
        // later.
        if (_specialOffer != null)
        {
            _layout.Add(_specialOffer);
        }

        // create header

        _header = CreateGarageHeader();
        _layout.Add(_header);

        // setup layout pivot for car inventory

        _pivotCarInventory = MetroPivot.Create(new Vector3(0f, 0f, -2.75f));
        _layout.Add(_pivotCarInventory);

        // Create CarInventory

        _carInventoryLayout = CreateCarInventory();
        _pivotCarInventory.Add(_carInventoryLayout);

        // add footer container

        MetroLayout footerMasterlayout = MetroLayout.Create(Direction.vertical);
        // The footer takes a fixed 1.5 height so the value row and buttons keep their size while
        // the inventory pivot takes what remains.
        footerMasterlayout.SetFixedSize(1.5f);
        _layout.Add(footerMasterlayout);

        // add rating value

        MetroWidget valueLayout = CreateGarageValueLayout();
        valueLayout.SetPadding(0.1f);
        valueLayout.SetMass(0.75f);
        footerMasterlayout.Add(valueLayout);

        // add buttons

        footerMasterlayout.Add(CreateButtons());

        return this;
    }

    private void ShowSellTutorial()
    {
        // Set first so a SetVisible that runs while the panel is being built cannot start a second
        // one.
        _showingTutorial = true;
        _tutorialWidget = WidgetTutorialPanel.Create();
        MenuContainer.Instance.Add(_tutorialWidget);

        MetroLayout tutorialLayout = MetroLayout.Create(Direction.vertical);
        _tutorialWidget.Add(tutorialLayout);

        tutorialLayout.Add(MetroSpacer.Create().SetFixedSize(1.45f));     // header height

        tutorialLayout.Add(MetroSpacer.Create());        // pivots car inventory position

        MetroLabel label = MetroLabel.Create((StringWrappingExtension.Wrap(StringLocalizationExtension.Localize("txt_menuGarageSellTutorialInstructions"), 34)));
        label.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9ButtonTransparent));
        label.SetFont(MenuSkin.FontMedium);
        label.SetFixedSize(2.2f);
        label.SetPadding(0.5f);
        tutorialLayout.Add(label);

        MenuContainer.Instance.Reflow();     // force reflow of container before we move the inventory down in tutorial container

        // The inventory widget moves into the tutorial panel. Its parent is then no longer the
        // pivot, so the next SetVisible(true) moves it back.
        _tutorialWidget.Add(_carInventoryLayout.Remove());
        _carInventoryLayout.SetLayer(12);   // 11 is parent for popups, we need to overcast this
    }

    private void OnCarBtnClick(CarProfile car)
    {
        // hide here because we don't support hiding from within a MetroWidget callback
        _carInventoryLayout.Remove();
        _carInventoryLayout.gameObject.SetActive(false);

        // persist the slider value for when we come back
        _sliderPos = _carInventoryLayout.GetSliderPosition();

        if (_showingTutorial)
        {
            // The inventory was removed from the tutorial panel above, so destroying the panel
            // here does not destroy the shared inventory widget.
            _tutorialWidget.Remove().Destroy();
            _showingTutorial = false;
        }

        // The same inventory widget instance goes to the car info page; SetVisible relies on its
        // parent changing to know it must take it back.
        MenuContainer.Instance.AddContent(MenuCarInfo.Create(car, _carInventoryLayout, true), WidgetTabsBar.Tabs.garage);
    }

    // ** creational methods
    private MetroWidget CreateOfferWidget()
    {
        return SpecialOfferHelper.CreateSpecialOfferWidget(name, OnSpecialOfferPurchased);
    }

    private MetroWidget CreateGarageHeader()
    {
        CarManager cm = AutoSingleton<CarManager>.Instance;

        // Panel Title

        string carCount = "" + cm.GetCarInventoryCount() + "/" + cm.GetCarInventoryCapacity();

        MetroLayout titleLayout = MetroLayout.Create(Direction.horizontal);

        MetroLabel label = MetroLabel.Create(MetroStyle.HeaderInfo, carCount);
        // The count turns red only when cars exceed capacity: 13/12 is red, 12/12 stays white.
        label.SetColor(cm.GetCarInventoryCount() > cm.GetCarInventoryCapacity() ? MenuSkin.ColorButtonRed : Color.white);
        titleLayout.Add(label);


        // The add button appears only when capacity can still grow, matching the check
        // MenuGameHelper uses before offering slots.
        if (cm.CanIncreaseCapacity())
        {
            MetroButton btnAdd = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonBlue, MenuSkin.FontDefault));
            btnAdd.SetConstraint(MetroConstraint.Square);
            btnAdd.SetPadding(0);
            btnAdd.SetFixedSize(.5f);
            titleLayout.Add(btnAdd);
            btnAdd.OnButtonClicked += () =>
            {
                // The success callback is empty; IncreaseCapacity shows its own confirmation and
                // result popups.
                MenuGameHelper.IncreaseCapacity(() =>
                {
                    // no op
                });
            };
            MetroIcon icon = MetroIcon.Create(MenuSpriteID.ICONADD, 1);
            btnAdd.Add(icon);
        }

        return Title("txt_navigationGarage", titleLayout).SetFixedSize(0.7f);
    }

    private WidgetCarInventory CreateCarInventory()
    {
        // The minimum row count uses the same capacity/5 rounded-up rule as SetVisible and
        // RefreshCars.
        WidgetCarInventory carInventory = WidgetCarInventory.Create(
            AutoSingleton<CarManager>.Instance.GetCarInventory(),
            Direction.vertical,
            12,
            5,
            Mathf.CeilToInt(AutoSingleton<CarManager>.Instance.GetCarInventoryCapacity() / 5f),
            true,
            "sortGarage",
            true,
            true);
        carInventory.ChangeStyle(MetroStyle.FramedLayout);
        carInventory.SetViewportPadding(0.1f, 0.075f);
        carInventory.SetButtonAction(OnCarBtnClick);
        carInventory.SetAddCarBtnShown(true);
        return carInventory;
    }

    private MetroWidget CreateButtons()
    {
        MetroLayout layout = MetroLayout.Create(Direction.horizontal);

        // A spacer takes the video button's slot when there is none, so the random-car button
        // keeps the same position and size.
        MetroWidget videoButton = CreateWatchVideoWidget();
        if (videoButton != null)
        {
            layout.Add(videoButton);
        }
        else
        {
            layout.Add(MetroSpacer.Create());
        }

        MetroButton btnRandomCar = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontBig));
        btnRandomCar.ButtonReleasedSound = ButtonReleasedSound.play;
        btnRandomCar.OnButtonClicked += PlayRandomCar;
        layout.Add(btnRandomCar);

        MetroLayout btnRandomCarLayout = MetroLayout.Create(Direction.horizontal);
        btnRandomCar.Add(btnRandomCarLayout);

        MetroLabel btnRandomCarLabel = MetroLabel.Create("txt_menuCarSelectionRandom");
        btnRandomCarLabel.SetMass(2);
        btnRandomCarLayout.Add(btnRandomCarLabel);

        // One price widget for each PlayPrice entry of the roadtrip config, the same prices that
        // the private TryGameStart in MenuGameHelper checks.
        foreach (LootItemAmount lia in _gmc.Requirements.PlayPrice)
        {
            btnRandomCarLayout.Add(MetroWidgetInventory.Create(lia, 0.75f, Direction.horizontal, false));
        }

        return layout;
    }


    private MetroWidget CreateWatchVideoWidget()
    {
        // Returns null either when incentivized video is off or when the reward bucket yields no
        // rewards, so the button is never offered without something to give.
        if (!AutoSingleton<GameAdProvider>.Instance.IsIncentivizedVideoEnabled())
        {
            return null;
        }

        string bucketId = Databases.KeyValueDB.Get<string>(KeyValues.WATCH_VIDEO_REWARD_GARAGE, "videoRewardBucket");

        List<Reward> rewards = RewardFactory.Create(bucketId, false);

        if (rewards != null && rewards.Count > 0)
        {
            MetroButton btnVideo = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonBlue, MenuSkin.FontDefault));
            MetroLayout btnLayout = MetroLayout.Create(Direction.horizontal);
            btnVideo.Add(btnLayout);

            MetroLabel btnLabel = MetroLabel.Create("txt_watchVideoFreeStuff");
            btnLabel.SetMass(2);
            btnLayout.Add(btnLabel);
            MetroIcon btnIcon = MetroIcon.Create(MenuSpriteID.ICONFREESTUFF, 0.4f);
            btnLayout.Add(btnIcon);

            btnVideo.OnButtonClicked += () =>
                                        {
                                            // Only shows the ad; the reward is granted in
                                            // OnVideoWatched when AdEvents reports this placement.
                                            AutoSingleton<GameAdProvider>.Instance.ShowPlacement(PlacementId.FreeCratesPlacement);
                                        };

            return btnVideo;
        }

        return null;
    }

    private MetroWidget CreateGarageValueLayout()
    {
        // area layout

        MetroLayout garageValueLayout = MetroLayout.Create(Direction.horizontal);
        garageValueLayout.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9DisplayFrame));

        // rating layout
        _rating = MetroSpacer.Create();
        // _rating is an empty container that UpdateRating fills and later refills.
        garageValueLayout.Add(_rating);

        // leaderboards button
        MetroButton btnLeaderboard = MetroButton.Create("txt_menuGarageLeaderboardBtn");
        btnLeaderboard.OnButtonClicked += () =>
                                          {
                                              MenuContainer.Instance.AddContent(MenuLeaderboard.Create(LeaderboardType.garageValue, "txt_menuGarageLeaderboard"), WidgetTabsBar.Tabs.none);
                                          };
        garageValueLayout.Add(btnLeaderboard);

        // refresh and return
        UpdateRating();

        return garageValueLayout;
    }

    private void UpdateRating()
    {
        // Clearing first lets UpdateRating run again on each refresh without stacking value
        // labels.
        _rating.Clear();

        MetroLayout layout = MetroLayout.Create(Direction.vertical);
        layout.SetPadding(1f, 0.1f);
        _rating.Add(layout);

        MetroWidget valueLabel = MetroLabel.Create("txt_menuGarageValue").SetFont(MenuSkin.FontSmall);
        layout.Add(valueLabel);

        layout.Add(MetroWidgetInventory.Create(AutoSingleton<CarManager>.Instance.GetGarageSellValue(), .4f, Direction.horizontal, MenuSkin.FontSmall, false));

        _rating.Reflow();
        _rating.RefreshVisibility();
    }

    // ** button actions

    private void PlayRandomCar()
    {
        // The config's preferred comparison is used unless it is Unknow; in that case a random
        // comparison spec is picked.
        CarProfileComparerType spec =
            _gmc.Requirements.PreferedComparerType != CarProfileComparerType.Unknow ?
                    _gmc.Requirements.PreferedComparerType :
                    AutoSingleton<CarManager>.Instance.GetRandomCompareSpec();

        CarProfile car = AutoSingleton<CarManager>.Instance.GetRandomGoodCar(spec);
        // A null car means no usable car was found, so the broken-cars popup is shown instead.
        if (car != null)
        {
            System.Action onAnimationComplete = () =>
            {
                AutoSingleton<CarManager>.Instance.RemoveAllNewBadges();
                MenuGameHelper.PlayGame(car, _gme, _gmc);
            };

            // Passing a callback stops TryGameStart from calling PlayGame right away; the game
            // starts only after the random-car animation ends.
            MenuGameHelper.TryGameStart(car, _gme, _gmc, () =>
            {
                PopupRandomCar popup = MetroMenuPage.Create<PopupRandomCar>().Setup(car, spec, onAnimationComplete);
                AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
                popup.StartAnimation();
            });
        }
        else
        {
            PopupMessage popup = MetroMenuPage.Create<PopupMessage>().Setup("txt_popupBrokenCarsTitle", "txt_popupBrokenCarsMsg");
            AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
        }
    }

    private void OnEnable()
    {
        // Each subscription here has a matching removal in OnDisable, so a disabled page gets no
        // inventory or ad callbacks.
        AdEvents.SendAdRewardEvent += OnVideoWatched;
        AutoSingleton<GameStateLocalManager>.Instance.State.Profile.CarInventory.AddChangeListener(OnCarInventoryChange);
        AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.AddChangeListener(LootItemFactory.LOOT_GARAGE_SLOT, OnGarageLootChanged);
    }

    private void OnDisable()
    {
        AdEvents.SendAdRewardEvent -= OnVideoWatched;
        // when quitting the application, the GameStateLocalManager could be released at this point
        if (AutoSingleton<GameStateLocalManager>.IsCreated())
        {
            AutoSingleton<GameStateLocalManager>.Instance.State.Profile.CarInventory.RemoveChangeListener(OnCarInventoryChange);
            AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.RemoveChangeListener(LootItemFactory.LOOT_GARAGE_SLOT, OnGarageLootChanged);
        }
    }

    private void OnSpecialOfferPurchased(SpecialOffer offer)
    {
        RefreshSpecialOffer();
    }

    private void RefreshSpecialOffer()
    {
        // Three cases: replace an existing offer, remove it when no offer is left, or insert a new
        // one at the top. In every case _specialOffer then holds the new widget or null.
        MetroWidget newSpecialOffer = CreateOfferWidget();
        if (_specialOffer != null)
        {
            if (newSpecialOffer != null)
            {
                // In case where the enclosing widget was already created and we get a valid new offer widget
                _specialOffer.Replace(newSpecialOffer).Destroy();
            }
            else
            {
                // In case where the enclosing widget was already created and there is no more offer widget
                _specialOffer.Remove().Destroy();
            }
        }
        else if (newSpecialOffer != null)
        {
            // The enclosing widget is not already created and we get a valid new offer widget
            _layout.Insert(0, newSpecialOffer);
        }
        _specialOffer = newSpecialOffer;
        _layout.Reflow();
        _layout.RefreshVisibility();
    }

    private void OnVideoWatched(PlacementId placementId)
    {
        if (placementId == PlacementId.FreeCratesPlacement)
        {
            // The counter is saved after handling, even when no rewards were found.
            int addWatchVideoCount = _videoWatchCount.Get() + 1;
            // The fixed counts come from a JSON array and only numeric entries are kept. Example:
            // with [3, 10], the third and tenth watches use the fixed bucket, others use the
            // normal one.
            List<double> fixCounts = MiniJsonExtensions.arrayListFromJson(Databases.KeyValueDB.Get<string>(KeyValues.WATCH_VIDEO_REWARD_GARAGE_FIX_COUNTS, "videoRewardBucket")).OfType<double>().ToList();
            string bucketId = string.Empty;
            if (fixCounts.Contains(addWatchVideoCount))
            {
                bucketId = Databases.KeyValueDB.Get<string>(KeyValues.WATCH_VIDEO_REWARD_GARAGE_FIX, "videoRewardBucket");
            }
            else
            {
                bucketId = Databases.KeyValueDB.Get<string>(KeyValues.WATCH_VIDEO_REWARD_GARAGE, "videoRewardBucket");
            }

            List<Reward> rewards = RewardFactory.Create(bucketId, false);
            if (rewards != null && rewards.Count > 0)
            {
                RewardHelper.Redeem(rewards, AutoSingleton<GameStateLocalManager>.Instance.State.Profile);
                GameEvents.OnVideoRewardRedeemed("menuGarage", rewards);

                PopupReward popup = MetroMenuPage.Create<PopupReward>().Setup("txt_popupRewardBucketTitle", "txt_popupRewardBucketMsg", rewards, () =>
                    {
                        AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                    });

                AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
            }

            _videoWatchCount.Set(addWatchVideoCount);
        }
    }

    private void OnGarageLootChanged(int count, object context)
    {
        MenuContainer.Instance.UpdateNavigation();
    }

    private void OnCarInventoryChange(CarInventory inv, object context)
    {
        // Changes tagged "setNewCar" are ignored; any other context, or none, triggers an update.
        if (context == null || (context != null && !context.Equals("setNewCar")))
        {
            // && binds tighter than ||: the UI counts as shown when the menu container is on top
            // with this page current, or when a car-sell confirmation is on top.
            bool uiShown = AutoSingleton<MetroMenuStack>.Instance.Peek() is MenuContainer &&
                            MenuContainer.Instance.GetCurrentContent() == this ||
                           AutoSingleton<MetroMenuStack>.Instance.Peek() is PopupCarSellConfirmation;

            if (uiShown)
            {
                RefreshGarage();
                RefreshHeader();
            }
            else
            {
                // Deferred to the next SetVisible(true), which refreshes once however many changes
                // occurred while hidden.
                _isDirty = true;
            }
        }
    }

    private void RefreshHeader()
    {
        MetroWidget newHeader = CreateGarageHeader();
        // Replace swaps the widget in place in _layout and the old header is destroyed; _header
        // must then point to the new one for the next refresh.
        _header.Replace(newHeader).Destroy();
        _header = newHeader;
    }

    private void RefreshGarage()
    {
        UpdateRating();
        RefreshCars();
    }

    private void RefreshCars()
    {
        // Rows are recomputed before the cars are reloaded, so added capacity shows as new empty
        // rows.
        _carInventoryLayout.SetMinRows(Mathf.CeilToInt(AutoSingleton<CarManager>.Instance.GetCarInventoryCapacity() / 5f));
        _carInventoryLayout.UpdateCarsInventory(AutoSingleton<CarManager>.Instance.GetCarInventory());
        RefreshVisibility();
    }
}
