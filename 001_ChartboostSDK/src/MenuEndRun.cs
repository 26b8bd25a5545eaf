/*
 * Shows the results screen after a run. It builds a status bar, a score panel with a leaderboard
 * and a broken-car widget, and a row of follow-up buttons. It then plays a chain of coroutines
 * that count up the score and the earned bucks and advance the XP meter, with reward popups on
 * level-up. Setup must run before OnStart, because OnStart and the coroutines read the run stats
 * it stores. The buttons share the _skip, _skipAction, _over and _locked flags: a first tap cuts
 * the animations short and queues its action to run when the sequence ends, and _locked stops a
 * second load or game start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MenuEndRun : MetroMenuPage {
    /// <summary>
    /// Rewards keyed by player level; OnPlayerLevelUp shows a popup only for levels present as keys
    /// here.
    /// </summary>
    private Dictionary<int, List<Reward>> _levelRewards;
    private GameSetup _gameSetup;
    private GameModeConfig _gmc;
    private MetroIcon _newBestIcon;
    private MetroLabel _bucksLabel;
    private MetroLabel _scoreLabel;
    private MetroLayout _middleSpace;
    private MenuStatusBar _statusBar;
    private MetroWidget _leaderboardPivot;
    private WidgetPlayerXP _widgetXP;
    private WidgetAnimationBrokenCar _widgetCar;
    private Action _skipAction;
    private float _time;
    private int _distance;
    /// <summary>
    /// Best score before this run, compared with distance, time or stunt score depending on the
    /// mode's score category.
    /// </summary>
    private int _previousBest;
    /// <summary>
    /// Gold and bucks totals from before the run; the status bar starts from them, and ShowBucksCR
    /// and HandleRewards add to them and push the new totals back to the status bar.
    /// </summary>
    private int _previousGold;
    private int _previousBucks;
    private int _bucks;
    private int _bestStunt;
    /// <summary>
    /// Set by the first button tap or at the end of ShowDataCR; every animation loop checks it and
    /// jumps straight to its final value.
    /// </summary>
    private bool _skip;
    /// <summary>
    /// Set once a game start or menu load has begun, so further taps do nothing.
    /// </summary>
    private bool _locked;
    /// <summary>
    /// Becomes true only after ShowDataCR has run any queued action; from then on SkipThenAction
    /// runs actions at once.
    /// </summary>
    private bool _over;

    public MenuEndRun() {
    }

    /// <summary>
    /// Copies the run results into fields and returns this, so it can be chained after page
    /// creation; the bucks count is the run's loot amount under the buck id.
    /// </summary>
    public MenuEndRun Setup(GameSetup gameSetup, int previousBest, Dictionary<int, List<Reward>> levelRewards, RoadTripGameStats gameStats, int previousBucks, int previousGold)
    {
        this._gameSetup = gameSetup;
        this._gmc = Databases.GameModeDB.GetConfig(this._gameSetup.GameModeEvent.ModeID);
        this._levelRewards = levelRewards;
        this._distance = gameStats.Distance;
        this._previousBest = previousBest;
        this._time = gameStats.TimeS;
        this._previousGold = previousGold;
        this._previousBucks = previousBucks;
        this._bucks = gameStats.GetAmount(LootItemFactory.LOOT_BUCK);
        this._bestStunt = gameStats.BestStuntScore;

        return this;
    }

    protected override void OnAwake()
    {
        base.OnAwake();
        this.UseMask = false;
    }

    protected override void OnStart()
    {
        this.AddBackground(new MetroBackgroundSolid(MetroSkin.SemiTransparent));

        MetroLayout metroLayout = MetroLayout.Create(Direction.vertical);
        this.Add(metroLayout);

        // The status bar starts from the previous level and the pre-run bucks and gold, so the
        // coroutines can later animate these values upward.
        _statusBar = MenuStatusBar.Create(AutoSingleton<PlayerLevelManager>.Instance.Previous, _previousBucks, _previousGold, false);
        // Status bar taps are blocked while the crash tutorial is active.
        _statusBar.SetEnableClick(!AutoSingleton<TutorialManager>.Instance.IsTutorialActive(TutorialType.crash));
        _statusBar.SetFixedSize(0.75f);
        metroLayout.Add(_statusBar);

        // Validity is written to the score data before the middle layout is built and ShowScoreCR
        // reads it; an invalid run shows the fail text instead of a score.
        _gameSetup.MainScoreData.IsValidScore = _gameSetup.Conditions.CheckRunValidity(this._distance, this._time);
        metroLayout.Add(CreateMiddleLayout(_gameSetup.MainScoreData));

        MetroWidget bottomLayout = null;
        // Tutorial modes get an empty spacer of the same fixed size instead of the follow-up
        // buttons.
        if (_gmc.GameModeID.Contains("tutorial"))
            bottomLayout = MetroSpacer.Create();
        else
            bottomLayout = CreateBottomLayout();

        bottomLayout.SetFixedSize(1.8f);
        metroLayout.Add(bottomLayout);

        // Starts the score, bucks and XP sequence; the buttons defer to it through SkipThenAction.
        StartCoroutine(this.ShowDataCR(_gameSetup.MainScoreData));

        base.OnStart();
    }

    private MetroWidget CreateMiddleLayout(GameModeScoreData gmsd)
    {
        MetroLayout middleLayout = MetroLayout.Create(Direction.vertical);
        MetroLayout scoreLayout = MetroLayout.Create(Direction.vertical);
        scoreLayout.SetFixedSize(2f);
        scoreLayout.SetPadding(1f, 0.2f);
        middleLayout.Add(scoreLayout);


        MetroIcon leftIcon = MetroIcon.Create(GameSpriteID.ENDFRAME1, 1f);
        scoreLayout.Add(leftIcon);
        leftIcon.transform.localScale = new Vector3(1.2f, 1f, 1f);

        // The score label starts at 0, and ShowScoreCR fills it in.
        _scoreLabel = GameModeScoreData.CreateOutputWidget(gmsd.Category, 0f) as MetroLabel;
        _scoreLabel.SetFont(MenuSkin.FontHuge);
        _scoreLabel.SetMass(1f);

        scoreLayout.Add(_scoreLabel);
        scoreLayout.Add(MetroSpacer.Create());

        MetroIcon rightIcon = MetroIcon.Create(GameSpriteID.ENDFRAME2, 1f);
        scoreLayout.Add(rightIcon);
        rightIcon.transform.localScale = new Vector3(1.2f, 1f, 1f);

        // A pivot on the right frame icon holds the bucks counter that ShowBucksCR counts up.
        MetroPivot franklin = MetroPivot.Create(new Vector3(0f, 0.2f, 0f));
        rightIcon.Add(franklin);

        MetroGlue glue = MetroGlue.Create(Direction.horizontal);
        glue.SetPadding(3.0f, 0f);
        glue.SetMass(2.0f);
        franklin.Add(glue);

        LootItem lootItem = LootItemFactory.Create(LootItemFactory.LOOT_BUCK);
        MetroIcon bucksIcon = MetroIcon.Create(lootItem.Sprite, 0.5f);
        glue.Add(bucksIcon);

        _bucksLabel = MetroLabel.Create("0");
        _bucksLabel.SetFont(MenuSkin.FontMedium);
        glue.Add(_bucksLabel);

        // The record badge is built only when this run beats the previous best, where a lower
        // value is better for time. Example: a distance of 1200 against a best of 1000 creates it,
        // but 900 does not. It stays hidden until ShowScoreCR reveals it.
        if ((gmsd.Category == ScoreCategory.distance && this._distance > this._previousBest) ||
            (gmsd.Category == ScoreCategory.time && this._time < this._previousBest) ||
            (gmsd.Category == ScoreCategory.stunt && this._bestStunt > this._previousBest)
            )
        {
            _newBestIcon = MetroIcon.Create(AutoSingleton<PersistenceManager>.Instance.Language == Language.english ? GameSpriteID.NEWRECORDEN : GameSpriteID.NEWRECORDFR, 1f);
            _newBestIcon.SetAlignment(MetroAlign.Right);
            _newBestIcon.SetOffset(new Vector3(0f, 0.3f, -1f));
            _scoreLabel.Add(_newBestIcon);
            _newBestIcon.SetActive(false);
        }

        _leaderboardPivot = MetroPivot.Create(new Vector3(0f, 0f, -2f));
        middleLayout.Add(_leaderboardPivot);

        // Events with a group show the group leaderboard; all others show the friends leaderboard.
        WidgetLeaderboard lb = WidgetLeaderboard.Create(
            _gameSetup.GameModeEvent, 
            _gameSetup.ScoreDatas[0], 
            _gameSetup.GameModeEvent.Group == null ? WidgetLeaderboardType.friends : WidgetLeaderboardType.group,
            Direction.vertical, 
            true
        );

        _leaderboardPivot.Add(lb);

        this._widgetCar = WidgetAnimationBrokenCar.Create(this._gameSetup.Car);
        this._widgetCar.SetFixedSize(2f);
        middleLayout.Add(this._widgetCar);

        // Only grouped events show a countdown; OnEventExpiration swaps it for an "event ended"
        // label when it runs out.
        if (_gameSetup.GameModeEvent.Group != null)
        {
            WidgetTimerEvent timer = WidgetTimerEvent.Create(_gameSetup.GameModeEvent, MenuSkin.FontDefault, MetroAlign.Center);
            timer.SetFixedSize(0.25f);
            timer.OnEventExpiration += () =>
            {
                OnEventExpiration(timer);
            };
            middleLayout.Add(timer);
        }

        return middleLayout;
    }

    private MetroWidget CreateBottomLayout()
    {
        MetroLayout hbox = MetroLayout.Create(Direction.horizontal);
        // In a listed mode this button returns to the event info page; otherwise it loads the menu
        // with no extra content.
        MetroButton backToEvents = CreateButton(
            MenuSkin.ColorButtonYellow, 
            _gmc.Requirements.Listed ? "txt_menuEndRunEventBtn" : "txt_menuEndRunMenuBtn", 
            _gmc.Requirements.Listed ? MenuSpriteID.ICONEVENTS : MenuSpriteID.ICONCARMENU
        );
        // The Escape key triggers the same click.
        backToEvents.AddSpecialKey(KeyCode.Escape);
        backToEvents.OnButtonClicked += () =>
        {
            // While the results are still animating, the tap only skips them, and the navigation
            // runs once ShowDataCR ends.
            SkipThenAction(() =>
            {
                if (!_locked)
                {
                    _locked = true;
                    if (_gmc.Requirements.Listed)
                    {
                        AutoSingleton<LoadingManager>.Instance.Load(new LoadConfigMenu(() =>
                        {
                            MenuContainer.Instance.AddContent(
                                MenuEventInfo.Create(_gameSetup.GameModeEvent, _gmc), 
                                WidgetTabsBar.Tabs.events, 
                                true
                            );
                        }));
                    }
                    else
                    {
                        AutoSingleton<LoadingManager>.Instance.Load(new LoadConfigMenu(null));
                    }
                }
            });
        };
        hbox.Add(backToEvents);

        // A listed mode offers a garage of eligible cars for the event; otherwise the player can
        // pay the play price for a random car.
        if (_gmc.Requirements.Listed)
        {
            MetroButton selectCarBtn = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontDefault), "SELECT CAR");
            selectCarBtn.OnButtonClicked += () =>
            {
                SkipThenAction(() =>
                {
                    // _locked stops a second load on a repeated tap.
                    if (!_locked)
                    {
                        _locked = true;
                         AutoSingleton<LoadingManager>.Instance.Load(new LoadConfigMenu(() =>
                        {
                            MenuContainer.Instance.AddContent(
                                MenuEventGarage.Create(_gameSetup.GameModeEvent, _gmc), 
                                WidgetTabsBar.Tabs.events, 
                                true
                            );
                        }));
                    }
                });
            };
            selectCarBtn.SetMass(2f);
            hbox.Add(selectCarBtn);
        }
        else
        {
            MetroButton randomBtn = CreateButton(
                MenuSkin.ColorButtonRed, 
                "txt_menuEndRunRandomBtn", 
                2f, 
                _gmc.Requirements.PlayPrice.ToList()
            );
            randomBtn.OnButtonClicked += () =>
            {
                SkipThenAction(() =>
                {
                    if (!_locked)
                    {
                        // PlayRandomCar sets _locked only after TryGameStart accepts the start, so
                        // a refused start leaves the buttons usable.
                        PlayRandomCar();
                    }
                });
            };
            randomBtn.SetMass(2f);
            hbox.Add(randomBtn);
        }


        // Shows the mode's play price, with the car's current repair price added below it.
        MetroButton repairRetryBtn = CreateButton(
            MenuSkin.ColorButtonBlue, 
            "txt_menuEndRunRepairRetryBtn", 
            4f, 
            _gmc.Requirements.PlayPrice.ToList()
        );
        repairRetryBtn.OnButtonClicked += () =>
        {
            SkipThenAction(() =>
            {
                RepairAndRetry();
            });
        };
        repairRetryBtn.SetMass(2f);
        hbox.Add(repairRetryBtn);

        LootItemAmount repairPrice = AutoSingleton<CarManager>.Instance.GetRepairPrice(_gameSetup.Car);
        MetroWidgetInventory inventoryBtn = MetroWidgetInventory.Create(repairPrice, 0.5f, Direction.horizontal, true, false);
        repairRetryBtn.Add(inventoryBtn);
        // Refreshes that repair price once a second and removes it once the car is no longer
        // broken.
        StartCoroutine(UpdateRepairPriceCR(inventoryBtn.GetComponentInChildren<MetroLabel>(), _gameSetup.Car));

        return hbox;
    }

    private void OnEventExpiration(MetroWidget timer)
    {
        // Swaps the expired timer in place for a fixed-size "event ended" label, then destroys the
        // timer widget.
        timer.Replace(MetroLabel.Create("txt_menuEndRunEventEnded").SetFixedSize(0.25f)).Destroy();
    }

    /// <summary>
    /// Defers or runs a button action. The first call (while _skip is false) only sets _skip, which
    /// ends the running animations, and stores the action for ShowDataCR to run. Later calls run
    /// the action at once, but only after _over is set. A tap that comes after skipping but before
    /// the sequence ends is dropped.
    /// </summary>
    private void SkipThenAction(Action action)
    {
        if (!this._skip)
        {
            this._skip = true;
            this._skipAction = action;
        }
        else if (this._over && action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Builds a button with its label stacked above one inventory widget per price entry; a null
    /// price list gives a button with only a label.
    /// </summary>
    private MetroButton CreateButton(Color color, string label, float labelMass, List<LootItemAmount> price)
    {
        MetroButton metroButton = MetroButton.Create(new MetroStyleMenuButton(color, MenuSkin.FontMedium));
        MetroLayout metroLayout = MetroLayout.Create(Direction.vertical);
        metroButton.Add(metroLayout);

        metroLayout.Add(MetroLabel.Create(label));

        if (price != null)
        {
            foreach (LootItemAmount itemAmount in price)
            {
                metroLayout.Add(MetroWidgetInventory.Create(itemAmount, .75f, Direction.horizontal, true, false));
            }
        }

        return metroButton;
    }

    /// <summary>
    /// Icon-over-label variant; a null or empty icon name leaves the icon out.
    /// </summary>
    private MetroButton CreateButton(Color color, string label, string iconName)
    {
        MetroButton metroButton = MetroButton.Create(new MetroStyleMenuButton(color, MenuSkin.FontMedium));
        MetroLayout vBox = MetroLayout.Create(Direction.vertical);
        metroButton.Add(vBox);

        if (!string.IsNullOrEmpty(iconName))
        {
            MetroIcon icon = MetroIcon.Create(iconName, .8f);
            icon.SetAlignment(MetroAlign.Bottom);
            icon.AlignmentOffset = -0.1f;
            vBox.Add(icon);
        }

        MetroLabel backBtnLabel = MetroLabel.Create(label);
        backBtnLabel.SetFont(MenuSkin.FontDefault);
        vBox.Add(backBtnLabel);

        return metroButton;
    }

    /// <summary>
    /// Polls once a second while the label exists. While the car is broken it rewrites the repair
    /// amount and reflows the label's parent. Once the car is repaired, it replaces that parent
    /// widget with a spacer and stops.
    /// </summary>
    private IEnumerator UpdateRepairPriceCR(MetroLabel cost, CarProfile car)
    {
        while (cost != null)
        {
            if (AutoSingleton<CarManager>.Instance.IsCarBroken(car))
            {
                LootItemAmount repairPrice = AutoSingleton<CarManager>.Instance.GetRepairPrice(car);
                cost.SetText(repairPrice.Amount.ToString());
                cost.Parent.Reflow();
            }
            else
            {
                cost.Parent.Replace(MetroSpacer.Create()).Destroy();
                break;
            }
            yield return new WaitForSeconds(1f);
        }
        yield break;
    }

    /// <summary>
    /// TryGameStart gets a callback instead of starting play here. Once the start is accepted, the
    /// callback locks the page, plays the repair animation on the broken-car widget and starts the
    /// same car when that animation completes.
    /// </summary>
    private void RepairAndRetry()
    {
        if (!this._locked)
        {
            Action onAnimationStart = () =>
            {
                this._locked = true;
                this._widgetCar.StartAnimation();
                this._widgetCar.AnimationCompletedEvent += () =>
                {
                    PlayCar(this._gameSetup.Car);
                };
            };

            MenuGameHelper.TryGameStart(this._gameSetup.Car, this._gameSetup.GameModeEvent, this._gmc, onAnimationStart);
        }
    }

    private void PlayCar(CarProfile car)
    {
        MenuGameHelper.PlayGame(car, this._gameSetup.GameModeEvent, this._gmc);
    }
    
    /// <summary>
    /// Uses the mode's preferred comparison spec, or a random one when it is Unknow, to pick an
    /// eligible car. A null result means no usable car, and a broken-cars message is shown instead.
    /// </summary>
    private void PlayRandomCar()
    {
        CarProfileComparerType spec = _gmc.Requirements.PreferedComparerType;
        if (spec == CarProfileComparerType.Unknow)
        {
            spec = AutoSingleton<CarManager>.Instance.GetRandomCompareSpec();
        }

        CarProfile car = AutoSingleton<CarManager>.Instance.GetRandomGoodCar(
            spec, 
            _gmc.Requirements.BodyCategory, 
            _gmc.Requirements.BodyId
        );

        if (car != null)
        {
            Action onAnimationComplete = () =>
            {
                MenuGameHelper.PlayGame(car, _gameSetup.GameModeEvent, _gmc); 
            };

            MenuGameHelper.TryGameStart(
                car, 
                _gameSetup.GameModeEvent, 
                _gmc, 
                () =>
                {
                    this._locked = true;
                    // The random-car popup runs its own animation and then starts the game through
                    // onAnimationComplete.
                    PopupRandomCar popupRandom = MetroMenuPage.Create<PopupRandomCar>().Setup(car, spec, onAnimationComplete);
                    AutoSingleton<MetroMenuStack>.Instance.Push(popupRandom, MetroAnimation.popup);
                    popupRandom.StartAnimation();
                }
            );
        }
        else
        {
            PopupMessage popupmessage = MetroMenuPage.Create<PopupMessage>().Setup("txt_popupBrokenCarsTitle", "txt_popupBrokenCarsMsg");
            AutoSingleton<MetroMenuStack>.Instance.Push(popupmessage, MetroAnimation.popup);
        }
    }

    /// <summary>
    /// Runs the results sequence in order: score, then bucks, then XP and level rewards, with short
    /// pauses only when not skipped. It ends with the crash tutorial, which may not show. The
    /// tutorial callback forces skip, runs any action a button queued and only then sets _over.
    /// </summary>
    protected IEnumerator ShowDataCR(GameModeScoreData gmsd)
    {
        yield return StartCoroutine(this.ShowScoreCR(gmsd));
        yield return StartCoroutine(this.ShowBucksCR());
        if (!_skip)
        {
            yield return new WaitForSeconds(0.1f);
        }
        yield return StartCoroutine(this.ShowLevelsRewardsCR());
        if (!_skip)
        {
            yield return new WaitForSeconds(0.1f);
        }
        AutoSingleton<TutorialManager>.Instance.MaybeShowTutorial(TutorialType.crash, delegate (bool shown)
        {
            AutoSingleton<RateGameManager>.Instance.TryRateGame();
            _skip = true;
            if (_skipAction != null)
            {
                _skipAction();
            }
            _over = true;
        }, false);
    }

    /// <summary>
    /// Waits one frame, then scales the icon from "from" to "to" with a Berp curve over 0.2 s of
    /// real time. A skip ends the loop, and the final scale is always applied.
    /// </summary>
    private IEnumerator BerpIconCR(MetroIcon icon, float from, float to)
    {
        yield return null;
        icon.SetScale(from);
        RealtimeDuration delay = new RealtimeDuration(.2f);
        while (!_skip && !delay.IsDone())
        {
            icon.SetScale(Mathfx.Berp(from, to, delay.Value01()));
            yield return null;
        }
        icon.SetScale(to);
    }

    /// <summary>
    /// Same 0.2 s Berp scale animation as BerpIconCR, applied to a label.
    /// </summary>
    private IEnumerator BerpLabelCR(MetroLabel label, float from, float to)
    {
        yield return null;
        label.SetScale(from);
        RealtimeDuration delay = new RealtimeDuration(.2f);
        while (!_skip && !delay.IsDone())
        {
            label.SetScale(Mathfx.Berp(from, to, delay.Value01()));
            yield return null;
        }
        label.SetScale(to);
    }

    /// <summary>
    /// For a valid run, it counts the label up from 0 to the final score over one second, then
    /// writes the exact value. The start and end of the count-up are signalled with
    /// OnEndRunDistance true and false. An invalid run shows the red fail text instead, popping in
    /// from scale 5.
    /// </summary>
    private IEnumerator ShowScoreCR(GameModeScoreData gmsd)
    {
        if (gmsd.IsValidScore)
        {
            GameEvents.OnEndRunDistance(true);
            Duration delay = new Duration(1f);
            float scoreValue = GetScoreValue(gmsd.Category);
            while (!delay.IsDone() && !_skip)
            {
                _scoreLabel.SetText(GameModeScoreData.FormatOutputString(gmsd.Category, Mathf.Lerp(0f, scoreValue, delay.Value01())));
                // The record check uses the final score, not the counted value, so the badge
                // appears on the first frame of the count-up. If the loop is skipped before it
                // starts, the badge stays hidden.
                if (_newBestIcon != null && !_newBestIcon.IsActive())
                {
                    if (gmsd.Category == ScoreCategory.time ? scoreValue < _previousBest : scoreValue > _previousBest)
                    {
                        _newBestIcon.SetActive(true);
                        GameEvents.OnNewRecord();
                        StartCoroutine(BerpIconCR(_newBestIcon, 5f, 1f));
                    }
                }
                yield return null;
            }
            _scoreLabel.SetText(GameModeScoreData.FormatOutputString(gmsd.Category, scoreValue));
            GameEvents.OnEndRunDistance(false);
        }
        else
        {
            _scoreLabel.SetText("txt_menuEndRunModeFail");
            _scoreLabel.SetColor(Color.red);
            yield return StartCoroutine(BerpLabelCR(_scoreLabel, 5f, 1f));
        }
    }

    /// <summary>
    /// Returns the final value for the category, or 0 for any other category. Time is rounded to
    /// milliseconds: 12.34567 s becomes RoundToInt(12345.67) = 12346, divided by 1000 = 12.346.
    /// </summary>
    private float GetScoreValue (ScoreCategory sc)
    {
        float value = 0f;

        switch (sc)
        {
            case ScoreCategory.distance:
                {
                    value = this._distance;
                    break;
                }
            case ScoreCategory.time:
                {
                    value = Mathf.RoundToInt(this._time * 1000f) / 1000f;
                    break;
                }
            case ScoreCategory.stunt:
                {
                    value = _bestStunt;
                    break;
                }
        }

        return value;
    }

    /// <summary>
    /// Counts the earned bucks up over 0.5 s, always ending on the exact amount. It then adds that
    /// amount to the saved total and updates the status bar.
    /// </summary>
    private IEnumerator ShowBucksCR()
    {
        Duration delay = new Duration(.5f);
        int bucks = 0;

        while(!delay.IsDone() && !_skip)
        {
            int previousBucks = bucks;
            // The label and the buck event change only when the rounded value moves. Example: with
            // 10 bucks at 26% progress, Lerp gives 2.6, which rounds to 3.
            bucks = Mathf.RoundToInt(Mathf.Lerp(0f, this._bucks, delay.Value01()));
         
            if (previousBucks != bucks)
            {
                _bucksLabel.SetText(bucks.ToString());
                _bucksLabel.Parent.Reflow();
                GameEvents.OnEndRunBuck();
            }
            
            yield return null;
        }

        _bucksLabel.SetText(this._bucks.ToString());

        this._previousBucks += this._bucks;
        _statusBar.BucksWidget.UpdateInventory(new LootItemAmount(LootItemFactory.LOOT_BUCK, this._previousBucks));
    }

    /// <summary>
    /// Subscribes the level-up handler for as long as the XP meter is animating. UpdateMeter gets
    /// the current skip flag, and the handler is removed once the meter reports it is up to date.
    /// </summary>
    private IEnumerator ShowLevelsRewardsCR()
    {
        Action<int> onPlayerLevelUp = delegate(int level)
        {
            StartCoroutine(OnPlayerLevelUp(level));
        };

        _statusBar.XPWidget.LevelUpEvent += onPlayerLevelUp;
        _statusBar.XPWidget.UpdateMeter(_skip);

        while(!_statusBar.XPWidget.IsUpToDate())
        {
            yield return null;
        }

        _statusBar.XPWidget.LevelUpEvent -= onPlayerLevelUp;
    }

    /// <summary>
    /// On a level that has rewards, it pushes a reward popup and waits until its close callback
    /// pops it. It then applies the rewards and resumes the XP meter, which also resumes on levels
    /// without rewards.
    /// </summary>
    private IEnumerator OnPlayerLevelUp(int level)
    {
        bool popupShown = false;

        if (_levelRewards.ContainsKey(level))
        {
            // Closing pops the popup and clears popupShown, which ends the wait loop below.
            Action onPopupClose = delegate
            {
                AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                popupShown = false;
            };
            
            List<Reward> rewards = _levelRewards[level];
            PopupReward popupReward = MetroMenuPage.Create<PopupLevelUpReward>().Setup("txt_levelUpRewardTitle", string.Empty, rewards, onPopupClose);
            popupReward.PagePushedSound = global::PagePushedSound.levelup;

            AutoSingleton<MetroMenuStack>.Instance.Push(popupReward, MetroAnimation.popup);

            popupShown = true;

            while(popupShown)
            {
                yield return null;
            }

            this.HandleRewards(rewards);
        }

        _statusBar.XPWidget.UpdateMeter(_skip);

        yield break;
    }

    /// <summary>
    /// Adds bucks and gold rewards to the running totals and refreshes the matching status bar
    /// widgets. Other loot ids change nothing here, and rewards without loot only log a warning.
    /// </summary>
    private void HandleRewards(List<Reward> rewards)
    {
        foreach (Reward reward in rewards)
        {
            if (reward.ContainsLoot())
            {
                LootItemAmount lootItemAmount = reward.Loot;
                if (lootItemAmount.LootItem.Id == LootItemFactory.LOOT_BUCK)
                {
                    _previousBucks += lootItemAmount.Amount;
                    _statusBar.BucksWidget.UpdateInventory(new LootItemAmount(LootItemFactory.LOOT_BUCK, _previousBucks));
                }
                else if (lootItemAmount.LootItem.Id == LootItemFactory.LOOT_GOLD)
                {
                    _previousGold += lootItemAmount.Amount;
                    _statusBar.GoldWidget.UpdateInventory(new LootItemAmount(LootItemFactory.LOOT_GOLD, _previousGold));
                }
            }
            else
            {
                Debug.LogWarning("MenuEndRun.HandleRewards() can't handle a reward properly..");
            }
        }
    }
}
