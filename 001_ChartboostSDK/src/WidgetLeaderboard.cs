using PaperPlaneTools;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WidgetLeaderboard : MetroWidget
{
    private MetroLayout _layout;

    private GameModeEvent _gme;
    private GameModeScoreData _scoreData;
    private WidgetLeaderboardType _type;
    private Direction _direction;
    private bool _showHeader;

    public static WidgetLeaderboard Create(WidgetLeaderboardType type, Direction direction, bool showHeader = true)
    {
        GameObject go = new GameObject(typeof(WidgetLeaderboard).ToString());
        return go.AddComponent<WidgetLeaderboard>().Setup(null, null, type, direction, showHeader);
    }

    public static WidgetLeaderboard Create(GameModeEvent gme, GameModeScoreData scoreData, WidgetLeaderboardType type, Direction direction, bool showHeader = true)
    {
        GameObject go = new GameObject(typeof(WidgetLeaderboard).ToString());
        return go.AddComponent<WidgetLeaderboard>().Setup(gme, scoreData, type, direction, showHeader);
    }

    private WidgetLeaderboard Setup(GameModeEvent gme, GameModeScoreData scoreData, WidgetLeaderboardType type, Direction direction, bool showHeader)
    {
        _gme = gme;
        _scoreData = scoreData;
        _direction = direction;
        _showHeader = showHeader;

        _layout = MetroLayout.Create(Direction.vertical);
        _layout.SetPadding(0.1f);
        Add(_layout);
        _type = type;

        ShowLeaderboard(type);

        return this;
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
        if (AutoSingleton<GameStateRemoteSyncManager>.IsCreated())
        {
            AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Friends.RemoveChangeListener(OnFriendsUpdate);
            if (_gme != null &&
                _gme.Group != null)
            {
                _gme.Group.Players.RemoveChangeListener(OnPlayersUpdate);
            }
        }
    }

    private void OnFriendsUpdate(Friends friends, object context)
    {
        _layout.Clear();
        ShowLeaderboard(_type);
    }

    private void OnPlayersUpdate(DictDataNode<GameModeEventGroupPlayer> players, object context)
    {
        _layout.Clear();
        ShowLeaderboard(_type);
    }

    private MetroWidget CreateViewport(string title, MetroFont font)
    {
        MetroLayout layout = MetroLayout.Create(Direction.vertical);

        if (_showHeader)
        {
            MetroIcon icon = MetroIcon.Create(GameSpriteID.ENDGAMEHEADER, 1f);
            icon.SetFixedSize(0.47F);
            layout.Add(icon);
            MetroLabel titleLbl = MetroLabel.Create(title);
            titleLbl.SetFont(font);
            icon.Add(titleLbl);
        }

        MetroSpacer spacer = MetroSpacer.Create();
        spacer.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9PopupFrame));
        layout.Add(spacer);

        MetroViewport viewport = MetroViewport.Create(12);
        if (_direction == Direction.vertical)
        {
            viewport.SetPadding(0.1f, 0.15f);
        }
        else
        {
            viewport.SetPadding(0.15f, 0.05f);
        }
        spacer.Add(viewport);

        MetroSlider slider = MetroSlider.Create(_direction, 5.5f, false);
        viewport.Add(slider);

        return layout;
    }

    public void ShowLeaderboard(WidgetLeaderboardType type)
    {
        _layout.Clear();

        if (type == WidgetLeaderboardType.group)
        {
            if (_gme.Group != null)
            {
                _gme.Group.Players.AddChangeListener(OnPlayersUpdate);
            }
            ShowModeLeaderboard();
        }
        else if (type == WidgetLeaderboardType.friends)
        {
            AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Friends.AddChangeListener(OnFriendsUpdate);
            ShowFriendsLeaderboard();
        }
        else if (type == WidgetLeaderboardType.friendsGarage)
        {
            AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Friends.AddChangeListener(OnFriendsUpdate);
            ShowFriendsGarageLeaderboard();
        }
        else if (type == WidgetLeaderboardType.friendsShowroom)
        {
            AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Friends.AddChangeListener(OnFriendsUpdate);
            ShowFriendsShowroomLeaderboard();
        }
        else
        {
            _layout.Add(MetroLabel.Create("txt_menuModeLeaderboardUnavailable"));
            Debug.LogWarning("Unsupported leaderboard type");
        }

        _layout.Reflow();
        _layout.RefreshVisibility();
    }

    private void ShowModeLeaderboard()
    {
        GameModeEventGroup group = _gme.Group;
        if (group != null)
        {
            _layout.Add(CreateViewport(Databases.GameModeDB.GetConfig(_gme.ModeID).Visuals.Title, MenuSkin.FontMedium));
            MetroSlider slider = _layout.GetComponentInChildren<MetroSlider>();

            List<GameModeEventGroupPlayer> players = new List<GameModeEventGroupPlayer>(group.Players.Values);
            // Sort
            players.Sort((x, y) => SortRanks(x.Position, y.Position));

            int visualPosition = 1;
            foreach (GameModeEventGroupPlayer player in players)
            {
                if (player.Score > 0)
                {
                    if (player.Position != visualPosition)
                    {
                        visualPosition = player.Position;
                        slider.Add(MetroLabel.Create("..."));
                    }

                    string pictureUrl = AutoSingleton<SocialManager>.Instance.GetPictureUrl(player.FacebookID, player.GameCenterID, string.Empty);
                    bool isYou = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetValnevexId() == player.ValnevexID;
                    string name = isYou ? "txt_otherYou".Localize() : player.DisplayName;
                    LeaderboardScore score = new LeaderboardScore(player.CarProfile, player.ValnevexID, pictureUrl, new Score(player.GameRunInfo.Score));
                    WidgetLeaderboardScore widget = WidgetLeaderboardScore.Create(null, "txt_menuModeLeaderboardChallenge", score, _scoreData.Category, pictureUrl, name, player.Position, _direction);

                    widget.SetFixedSize(GetItemSize());
                    widget.SetPadding(0.2f, 0.075f);
                    slider.Add(widget);

                    if (isYou)
                    {
                        slider.Focus(widget);
                    }
                    visualPosition++;
                }
            }

            if (visualPosition == 1)
            {
                MetroLayout ml = MetroLayout.Create(Direction.vertical);
                slider.Replace(ml).Destroy();

                ml.Add(MetroSpacer.Create());
                MetroLabel label = MetroLabel.Create(new MetroStyleCarButtonOverlay(), "txt_widgetLeaderboardEventNoScore");
                label.SetFont(MenuSkin.FontBig);
                label.SetFixedSize(1f);
                label.SetPadding(1.5f, 0f);
                label.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9TextTag));
                ml.Add(label);
                ml.Add(MetroSpacer.Create());

                label.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 10f));
            }
            else
            {
                slider.Add(MetroLabel.Create("..."));
            }
        }
        else
        {
            _layout.Add(MetroLabel.Create("txt_menuModeLeaderboardUnavailable"));
        }
    }

    private void SendChallenge(int scoreToChallenge, string name, string playerId)
    {
        Friend friend = AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Friends.Get(playerId);
        string message = string.Format("txt_popupChallengeMsg".Localize(), name);
        MetroPopupAlert popup = MetroMenuPage.Create<MetroPopupAlert>().Setup("txt_popupChallengeTitle", message, "txt_cancel", "txt_popupChallengeBtn", true);
        popup.OnActionButton1Clicked += delegate { AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup); };
        popup.OnActionButton2Clicked += delegate { SocialHelper.ChallengeFriend(LeaderboardType.longestDistance, scoreToChallenge, friend, OnChallengeSuccess, OnChallengeError); };
        AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
    }

    private void OnChallengeSuccess(List<string> ids)
    {
        AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
        PopupMessage popup = MetroMenuPage.Create<PopupMessage>().Setup("txt_challengeSuccessTitle", "txt_challengeSuccessMsg");
        AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
    }

    private void OnChallengeError(string error)
    {
        AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
        PopupMessage popup = MetroMenuPage.Create<PopupMessage>().Setup("txt_challengeFailedTitle", error);
        AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
    }

    private float GetItemSize()
    {
        return _direction == Direction.vertical ? 0.8f : 2.3f;
    }

    private void ShowFriendsLeaderboard()
    {
        List<LeaderboardScore> friendScores = AutoSingleton<LeaderboardsManager>.Instance.GetScores(_gme.ModeID, _scoreData.LeaderboardId, _scoreData.BiggerIsBetter);
        if (friendScores.Count > 0)
        {
            _layout.Add(CreateViewport("txt_menuModeLeaderboardFriends", MenuSkin.FontBig));
            MetroSlider slider = _layout.GetComponentInChildren<MetroSlider>();

            int visualPosition = 0;
            foreach (LeaderboardScore score in friendScores)
            {
                if (score.Score.GetScoreValue() > 0)
                {
                    string pictureUrl = score.PictureUrl;
                    bool isYou = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetValnevexId() == score.PlayerId;
                    string name = isYou ? "txt_otherYou".Localize() : SocialHelper.GetFriendsName(AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Friends.Get(score.PlayerId));
                    if (!string.IsNullOrEmpty(name))
                    {
                        LeaderboardScore fsCopy = new LeaderboardScore(score.Car, score.PlayerId, pictureUrl, score.Score);
                        WidgetLeaderboardScore widget = WidgetLeaderboardScore.Create(null, "txt_menuModeLeaderboardChallenge", fsCopy, _scoreData.Category, pictureUrl, name, visualPosition + 1, _direction);
                        widget.SetFixedSize(GetItemSize());
                        widget.SetPadding(0.2f, 0.075f);
                        slider.Add(widget);

                        if (isYou)
                        {
                            slider.Focus(widget);
                        }
                        visualPosition++;
                    }
                }
            }

            MetroWidget facebookBtn = null;
            if (!AutoSingleton<SocialManager>.Instance.Facebook.GetLogin().IsLoggedIn())
            {
                facebookBtn = CreateFacebookButton(_direction, delegate { if (facebookBtn != null) facebookBtn.Destroy(); });
            }

            if (facebookBtn != null)
            {
                facebookBtn.SetFixedSize(GetItemSize());
                facebookBtn.SetPadding(0.2f, 0.075f);
                slider.Add(facebookBtn);
            }
            else
            {
                MetroWidget inviteBtn = CreateInviteFriendsButton(_direction);
                inviteBtn.SetFixedSize(GetItemSize());
                inviteBtn.SetPadding(0.2f, 0.075f);
                slider.Add(inviteBtn);
            }
        }
        else
        {
            _layout.Add(MetroLabel.Create("txt_menuModeLeaderboardUnavailable"));
        }
    }

    private void ShowFriendsGarageLeaderboard()
    {
        List<LeaderboardScore> friendScores = AutoSingleton<LeaderboardsManager>.Instance.GetScores(LeaderboardType.garageValue.ToString(), true);
        if (friendScores.Count > 0)
        {
            _layout.Add(CreateViewport("txt_menuLeaderboardFriendsGarageTitle", MenuSkin.FontMedium));
            MetroSlider slider = _layout.GetComponentInChildren<MetroSlider>();

            int visualPosition = 0;
            foreach (LeaderboardScore score in friendScores)
            {
                if (score.Score.GetScoreValue() > 0)
                {
                    string pictureUrl = score.PictureUrl;
                    bool isYou = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetValnevexId() == score.PlayerId;
                    string name = isYou ? "txt_otherYou".Localize() : SocialHelper.GetFriendsName(AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Friends.Get(score.PlayerId));
                    if (!string.IsNullOrEmpty(name))
                    {
                        LeaderboardScore fsCopy = new LeaderboardScore(score.Car, score.PlayerId, pictureUrl, score.Score);
                        System.Action onSee = delegate
                        {
                            SystemEvents.OnBlockingSyncOpStarted();
                            BackendLocalGameStateApiClient.GetProfile(fsCopy.PlayerId,
                                ht =>
                                {
                                    OnProfileData(ht, name);
                                },
                                    OnProfileDataError);
                        };

                        WidgetLeaderboardScore widget = WidgetLeaderboardScore.Create(onSee, "txt_menuLeaderboardFriendsGarageBtn", fsCopy, ScoreCategory.cash, pictureUrl, name, visualPosition + 1, _direction);
                        widget.SetFixedSize(GetItemSize());
                        widget.SetPadding(0.2f, 0.075f);
                        slider.Add(widget);

                        visualPosition++;
                    }
                }
            }
        }
        else
        {
            _layout.Add(MetroLabel.Create("txt_menuModeLeaderboardUnavailable"));
        }
    }

    private void ShowFriendsShowroomLeaderboard()
    {
        List<LeaderboardScore> friendScores = AutoSingleton<LeaderboardsManager>.Instance.GetScores(LeaderboardType.showroomNbCars.ToString(), true);
        if (friendScores.Count > 0)
        {
            _layout.Add(CreateViewport("txt_menuLeaderboardFriendsShowroomTitle", MenuSkin.FontMedium));
            MetroSlider slider = _layout.GetComponentInChildren<MetroSlider>();

            int visualPosition = 0;
            foreach (LeaderboardScore score in friendScores)
            {
                if (score.Score.GetScoreValue() > 0)
                {
                    string pictureUrl = score.PictureUrl;
                    bool isYou = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetValnevexId() == score.PlayerId;
                    string name = isYou ? "txt_otherYou".Localize() : SocialHelper.GetFriendsName(AutoSingleton<GameStateRemoteSyncManager>.Instance.State.Friends.Get(score.PlayerId));
                    if (!string.IsNullOrEmpty(name))
                    {
                        LeaderboardScore fsCopy = new LeaderboardScore(score.Car, score.PlayerId, pictureUrl, score.Score);
                        System.Action onSee = delegate
                        {
                            SystemEvents.OnBlockingSyncOpStarted();
                            BackendLocalGameStateApiClient.GetProfile(fsCopy.PlayerId,
                                ht =>
                                {
                                    OnProfileData(ht, name);
                                },
                                    OnProfileDataError);
                        };

                        WidgetLeaderboardScore widget = WidgetLeaderboardScore.Create(onSee, "txt_menuLeaderboardFriendsShowroomBtn", fsCopy, ScoreCategory.value, pictureUrl, name, visualPosition + 1, _direction);
                        widget.SetFixedSize(GetItemSize());
                        widget.SetPadding(0.2f, 0.075f);
                        slider.Add(widget);

                        visualPosition++;
                    }
                }
            }
        }
        else
        {
            _layout.Add(MetroLabel.Create("txt_menuModeLeaderboardUnavailable"));
        }
    }

    private void OnProfileData(Hashtable ht, string friendsName)
    {
        PlayerProfile friendProfile = new PlayerProfile();
        System.Action onProfileLoaded = () =>
            {
                friendProfile.ApplyJsonData(ht);

                if (_type == WidgetLeaderboardType.friendsShowroom)
                {
                    MenuContainer.Instance.AddContent(MenuFriendsShowroom.Create(friendProfile.ShowroomInventory, friendsName), WidgetTabsBar.Tabs.none, true);
                }
                else
                {
                    MenuContainer.Instance.AddContent(MenuFriendsGarage.Create(friendProfile.CarInventory, friendsName), WidgetTabsBar.Tabs.none, true);
                }
                SystemEvents.OnBlockingSyncOpEnded();
            };
        friendProfile.ExecuteTxn(onProfileLoaded);
    }

    private void OnProfileDataError(string error)
    {
        SystemEvents.OnBlockingSyncOpEnded();
        ConnectionErrorHandler.OnConnectionError();
    }

    private MetroWidget CreateVerticalOptionButton(string caption, string buttonCaption, string icon, System.Action action)
    {
        MetroLayout ml = MetroLayout.Create(Direction.vertical);

        ml.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9HeaderWhite));
        ml.Add(MetroLabel.Create(caption.Localize().Wrap(10)).SetMass(2f));
        MetroButton mb = null;
        if (string.IsNullOrEmpty(icon))
        {
            mb = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonBlue, MenuSkin.FontDefault), buttonCaption);
        }
        else
        {
            mb = WidgetIconButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonBlue, MenuSkin.FontDefault), buttonCaption, icon, 0.6f, true, null, 0.5F);
        }
        mb.SetPadding(0f);
        mb.OnButtonClicked += action;
        ml.Add(mb);

        return ml;
    }

    private MetroWidget CreateFacebookButton(Direction direction, System.Action onloginSuccess)
    {
        System.Action doLogin = delegate
        {
            if (!AutoSingleton<TutorialManager>.Instance.IsTutorialActive(TutorialType.crash))
            {
                AutoSingleton<SocialManager>.Instance.Facebook.GetLogin().Login(onloginSuccess, null);
            }
        };

        if (_direction == Direction.horizontal)
        {
            return CreateVerticalOptionButton("txt_leaderboardFacebook", "txt_leaderboardFacebookBtn", MenuSpriteID.ICONFACEBOOK, doLogin);
        }
        else
        {
            WidgetIconButton button = WidgetIconButton.Create(new MetroStyleMenuButtonPadded(0.5f, MenuSkin.ColorButtonBlue, MenuSkin.FontMedium), "txt_leaderboardFacebook", MenuSpriteID.ICONFACEBOOK, 1f, true, null, 0.5F);
            button.OnButtonClicked += doLogin;
            return button;
        }
    }

    private MetroWidget CreateInviteFriendsButton(Direction direction)
    {
        System.Action inviteClicked = delegate
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            AndroidNative.Share(FacebookSetting.InviteMessage.Localize());
#endif
        };
        
        if (_direction == Direction.horizontal)
        {
            return CreateVerticalOptionButton("txt_otherInviteFriendsTitle", "txt_menuModeLeaderboardInvite", string.Empty, inviteClicked);
        }
        else
        {
            MetroButton button = MetroButton.Create(new MetroStyleMenuButtonPadded(0.5f, MenuSkin.ColorButtonBlue, MenuSkin.FontMedium), "txt_otherInviteFriendsTitle");
            button.OnButtonClicked += inviteClicked;
            return button;
        }
    }

    private int SortScores(int xScore, int yScore)
    {
        if (_scoreData.BiggerIsBetter)
        {
            return (xScore == yScore) ? 0 : ((xScore > yScore) ? -1 : 1);
        }
        else
        {
            return (xScore == yScore) ? 0 : ((xScore < yScore) ? -1 : 1);
        }
    }

    private int SortRanks(int xRank, int yRank)
    {
        return xRank.CompareTo(yRank);
    }
}
