/*
 * Builds the options tab: a scrolling column of sound and music toggles, buttons that open other
 * pages, a support mail link, social sign-in buttons and a version and ID line. Create attaches
 * the component and then runs Setup, which builds every widget once and keeps the label, the
 * social buttons and the spacer in fields. OnEnable subscribes to session-start and social login
 * and logout events, and OnDisable removes the same handlers. Those handlers and the like-reward
 * callback change the stored widgets after they are built: they refresh the ID text, show or hide
 * the social buttons and reflow their parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuOptions : MenuContent
{
    /// <summary>
    /// Filled by Setup and rewritten by OnSessionStarted; it stays null until Setup reaches the
    /// info panel.
    /// </summary>
    private MetroLabel _publicIdLabel;
    private MetroButton _facebookBtn;
    private MetroButton _facebookLikeBtn;
    private MetroButton _googlePlayButton;
    /// <summary>
    /// Holds both social-login buttons. UpdateFacebookButton changes its mass so the row takes
    /// space only while one of them is visible.
    /// </summary>
    private MetroSpacer _facebookSpacer;

    public MenuOptions() { }

    /// <summary>
    /// AddComponent runs OnEnable on the new active object before Setup, so the event listeners are
    /// live while the fields are still null.
    /// </summary>
    public static MenuOptions Create()
    {
        GameObject go = new GameObject("MenuOptions");
        return go.AddComponent<MenuOptions>().Setup();
    }

    public override MetroWidget Navigation()
    {
        return TitleWithBackButton("txt_navigationOptions", null, null);
    }

    public override void OnBackButton()
    {
        MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.garage);
    }

    /// <summary>
    /// Each subscription here must have a matching removal in OnDisable, or a disabled or destroyed
    /// menu would keep getting events.
    /// </summary>
    private void OnEnable()
    {
        BackendSessionApiClient.AddSessionStartListener(OnSessionStarted);
        SocialManager.OnLoginEvent += OnSocialLogin;
        SocialManager.OnLogoutEvent += OnSocialLogout;
    }

    private void OnDisable()
    {
        BackendSessionApiClient.RemoveSessionStartListener(OnSessionStarted);
        SocialManager.OnLoginEvent -= OnSocialLogin;
        SocialManager.OnLogoutEvent -= OnSocialLogout;
    }

    private MenuOptions Setup()
    {
        // Main layout.
        MetroLayout main = MetroLayout.Create(Direction.vertical);
        Add(main);

        // Central layout.
        MetroLayout middle = MetroLayout.Create(Direction.vertical);
        middle.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Header));
        middle.SetPadding(0.1f, 0); // Stretch to full box size.
        main.Add(middle);

        main.Add(MetroSpacer.Create().SetFixedSize(0.1f));

        // Viewport for the slider.
        MetroViewport contentViewport = MetroViewport.Create(14);
        contentViewport.SetPadding(0, 0.075f);
        middle.Add(contentViewport);

        // Slider for the content inside the viewport.
        MetroSlider slider = MetroSlider.Create(Direction.vertical, 8.5f, false);
        contentViewport.Add(slider);

        // PersistenceManager and this are used by the lambdas.
        PersistenceManager pm = AutoSingleton<PersistenceManager>.Instance;
        // The volume is stored as 0 or 1 only. The initial state tests SoundsVolume == 1, so a
        // stored 0.5 would show as off, and the first toggle to on sets it to 1.
        System.Func<bool, bool, MetroWidget> sfxOnToggle = (bool on, bool state) =>
        {
            pm.SoundsVolume = (state ? 1 : 0);
            // Updates sound volume.
            PrefabSingleton<GameSoundManager>.Instance.RefreshVolumes();
            return CreateOnOffButtonLayout(state, state ? "txt_menuOptionsON" : "txt_menuOptionsOFF");
        };

        // SFX.
        MetroLayout sfx = CreateToggleWidget(MenuSpriteID.ICONSOUND, MenuSpriteID.ICONSOUNDOFF, "txt_menuOptionsSFX",
            pm.SoundsVolume == 1, true, sfxOnToggle);
        slider.Add(sfx);

        // Music.
        System.Func<bool, bool, MetroWidget> musicOnToggle = (bool on, bool state) =>
        {
            pm.MusicVolume = (state ? 1 : 0);
            // Updates sound volume.
            PrefabSingleton<GameSoundManager>.Instance.RefreshVolumes();
            return CreateOnOffButtonLayout(state, state ? "txt_menuOptionsON" : "txt_menuOptionsOFF");
        };

        MetroLayout music = CreateToggleWidget(MenuSpriteID.ICONMUSIC, MenuSpriteID.ICONMUSICOFF, "txt_menuOptionsMusic",
            pm.MusicVolume == 1, true, musicOnToggle);
        slider.Add(music);

        // Setup settings button.
        WidgetIconButton settingsButton = WidgetIconButton.Create(
            new MetroStyleMenuButtonPadded(0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium),
            "txt_menuSettings", MenuSpriteID.ICONSETTINGS, 1f, false);
        settingsButton.OnButtonClicked += delegate
        {
            MenuContainer.Instance.AddContent(MenuSettings.Create(), WidgetTabsBar.Tabs.options);
        };
        slider.Add(settingsButton);

        // Setup support button.
        WidgetIconButton supportButton = WidgetIconButton.Create(
            new MetroStyleMenuButtonPadded(0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium),
            "txt_menuOptionsSupport", MenuSpriteID.ICONSUPPORT, 1f, false);
        slider.Add(supportButton);
        supportButton.OnButtonClicked += () =>
        {
            string subject = StringLocalizationExtension.Localize("txt_feedback");
            // %0D%0A is a URL-encoded CR LF line break, so the session ID, version, device and OS
            // each go on their own line below a separator in the message body.
            string body = StringLocalizationExtension.Localize("txt_feedbackBody") + "%0D%0A%0D%0A%0D%0A---------------------------%0D%0A" +
                          "ID: " + AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetPublicId() + "%0D%0A" +
                          "Version: " + GameVersion.FULL_VERSION + "%0D%0A" +
                          "Device: " + SystemInfo.deviceModel + "%0D%0A" +
                          "OS: " + SystemInfo.operatingSystem;
            // The base address comes from the key-value config, and the literal is used only when
            // that key has no value.
            string supportUrl = Databases.KeyValueDB.Get(KeyValues.SUPPORT_URL, "http://support.valnevex.example");
            string uri = supportUrl + "?subject=" + subject + "&body=" + body;
            // Only spaces are encoded, and the replace runs over the whole URI, base address
            // included.
            Application.OpenURL(uri.Replace(" ", "%20"));
        };

        // Setup rate the game button.
        WidgetIconButton rateGameButton = WidgetIconButton.Create(
            new MetroStyleMenuButtonPadded(0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium),
            "txt_rateTheGame", MenuSpriteID.ICONRATETHIS, 1f, false);
        rateGameButton.OnButtonClicked += delegate
        {
            AutoSingleton<RateGameManager>.Instance.RateGame();
        };
        slider.Add(rateGameButton);

        // The spacer has to be in the slider before UpdateFacebookButton runs, because that method
        // reflows _facebookSpacer.Parent.
        _facebookSpacer = MetroSpacer.Create();
        slider.Add(_facebookSpacer);

        _facebookBtn = WidgetIconButton.Create(
            new MetroStyleMenuButtonPadded(0.5f, MenuSkin.ColorButtonBlue, MenuSkin.FontMedium),
            "FACEBOOK", MenuSpriteID.ICONFACEBOOK, 1f, false);
        _facebookBtn.OnButtonClicked += delegate
        {
            SocialManager.Instance.Facebook.GetLogin().Login(null, null);
        };
        _facebookSpacer.Add(_facebookBtn);

        _facebookLikeBtn = WidgetIconButton.Create(
            new MetroStyleMenuButtonPadded(0.5f, MenuSkin.ColorButtonBlue, MenuSkin.FontMedium),
            "txt_shopOptionsFacebookLike", MenuSpriteID.ICONFACEBOOK, 1f, false);
        // rewards stays null when FACEBOOK_LIKE_REWARD_ENABLED is false. Otherwise it is built
        // from the configured reward key, which defaults to "iapGold1".
        FacebookLikeReward fb = _facebookLikeBtn.gameObject.AddComponent<FacebookLikeReward>();
        List<Reward> rewards = null;
        bool facebookLikeRewardEnabled = Databases.KeyValueDB.Get(KeyValues.FACEBOOK_LIKE_REWARD_ENABLED, true);
        if (facebookLikeRewardEnabled)
        {
            string facebookLikeReward = Databases.KeyValueDB.Get(KeyValues.FACEBOOK_LIKE_REWARD, "iapGold1");
            rewards = RewardFactory.Create(facebookLikeReward);
        }
        // The reward component calls back into UpdateFacebookButton, so the like button can hide
        // itself once the reward state changes.
        fb.Setup(rewards, () => UpdateFacebookButton());
        _facebookLikeBtn.OnButtonClicked += delegate
        {
            fb.LikePRT();
        };
        _facebookSpacer.Add(_facebookLikeBtn);

        // Sets the first visibility only after both buttons exist, since the method calls
        // SetActive on each of them.
        UpdateFacebookButton();

        // Setup tutorial button.
        WidgetIconButton tutorialButton = WidgetIconButton.Create(
            new MetroStyleMenuButtonPadded(0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium),
            "txt_menuTutorials", MenuSpriteID.ICONTUTORIAL, 1f, false);
        tutorialButton.OnButtonClicked += delegate
        {
            MenuContainer.Instance.AddContent(MenuTutorials.Create(), WidgetTabsBar.Tabs.options);
        };
        slider.Add(tutorialButton);

        // Setup social buttons.
        MetroLayout socialButtonLayout = MetroLayout.Create(Direction.horizontal);
        slider.Add(socialButtonLayout);

        // Setup credits.
        WidgetIconButton creditsButton = WidgetIconButton.Create(
            new MetroStyleMenuButtonPadded(0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium),
            string.Empty, MenuSpriteID.ICONCREDITS, 1f, false);
        creditsButton.OnButtonClicked += delegate
        {
            MenuContainer.Instance.AddContent(MenuCredits.Create(), WidgetTabsBar.Tabs.options);
        };
        socialButtonLayout.Add(creditsButton);

        slider.Add(MetroButtonMoreGames.CreateBanner().SetPadding(0, 0.05f));

        // Add Google sign-in button.
        if (!AutoSingleton<SocialManager>.Instance.GooglePlay.GetLogin().IsLoggedIn())
        {
            _googlePlayButton = WidgetIconButton.Create(
                new MetroStyleMenuButtonPadded(0.5f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium),
                string.Empty, MenuSpriteID.ICONGOOGLEPLAY, 1f, false);
            _googlePlayButton.OnButtonClicked += delegate
            {
                SocialManager.Instance.GooglePlay.GetLogin().Login(null, null);
            };
            socialButtonLayout.Add(_googlePlayButton);
        }

        // Setup info panel.
        MetroLayout infoLayout = MetroLayout.Create(Direction.horizontal);
        infoLayout.SetMass(0.5f);
        slider.Add(infoLayout);

        // Version.
        infoLayout.Add(MetroLabel.Create("Version: " + GameVersion.FULL_VERSION));

        // Setup public identifier.
        _publicIdLabel = MetroLabel.Create("ID: " + AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetPublicId());
        infoLayout.Add(_publicIdLabel);

        return this;
    }

    private void OnSessionStarted(Valnevex.RestKit.Generated.Services.BackendSessionApi.SessionStart sessionStart)
    {
        // Session events can arrive after OnEnable but before Setup has created the label, so a
        // null label means there is nothing to update yet.
        if (_publicIdLabel != null)
        {
            _publicIdLabel.SetText("ID: " + sessionStart.Identity.ValnevexIdentity.PublicId);
        }
    }

    /// <summary>
    /// The toggle callbacks return this label, so the ON or OFF text is the widget they hand back
    /// to the toggle button.
    /// </summary>
    public static MetroWidget CreateOnOffButtonLayout(bool state, string text)
    {
        MetroLabel label = MetroLabel.Create(text);
        return label;
    }

    /// <summary>
    /// Returns a framed row of an icon, a label and a toggle button. onToggle runs after the icon
    /// has been swapped, and its widget is the value the toggle callback returns.
    /// </summary>
    public static MetroLayout CreateToggleWidget(string iconNameOn, string iconNameOff, string labelTxt, bool state,
                                                 bool useColor,
                                                 System.Func<bool, bool, MetroWidget> onToggle)
    {
        MetroLayout body = MetroLayout.Create(Direction.horizontal);
        body.SetPadding(0.2f, 0.1f);
        body.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9DisplayFrame));

        MetroIcon icon = MetroIcon.Create(state ? iconNameOn : iconNameOff);
        body.Add(icon);
        body.Add(MetroLabel.Create(labelTxt));

        // icon is a captured local that is reassigned after each swap, so the next toggle replaces
        // the icon now shown and not the first one.
        System.Func<bool, bool, MetroWidget> onToggleInternal = (bool on, bool newState) =>
        {
            MetroIcon newIcon = MetroIcon.Create(newState ? iconNameOn : iconNameOff);
            icon.Replace(newIcon).Destroy();
            icon = newIcon;
            return onToggle(on, newState);
        };

        MetroButtonToggle toggleBtn =
            MetroButtonToggle.Create(state, onToggleInternal);
        toggleBtn.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Button));
        toggleBtn.AddPressedBackground(new MetroBackgroundSlice9(MenuSkin.Slice9ButtonPressed));
        toggleBtn.SetPadding(0.1f);

        // With useColor the button is yellow when on and red when off, and the ToggleEvent handler
        // keeps that in step. Without it the button stays yellow.
        if (useColor)
        {
            toggleBtn.SetColor(state ? MenuSkin.ColorButtonYellow : MenuSkin.ColorButtonRed);
            toggleBtn.ToggleEvent += delegate(bool newState)
            {
                toggleBtn.SetColor(newState ? MenuSkin.ColorButtonYellow : MenuSkin.ColorButtonRed);
            };
        }
        else
        {
            toggleBtn.SetColor(MenuSkin.ColorButtonYellow);
        }

        body.Add(toggleBtn);

        return body;
    }

    /// <summary>
    /// A Google Play login removes the sign-in button only once: the field is cleared so a repeated
    /// login event skips this block.
    /// </summary>
    private void OnSocialLogin(SocialPlatformType platform, ISocialLogin login)
    {
        if (platform == SocialPlatformType.facebook)
        {
            UpdateFacebookButton();
        }
        else if (platform == SocialPlatformType.googlePlay)
        {
            if (login.IsLoggedIn() && _googlePlayButton != null)
            {
                // The parent is saved before Destroy so the row can still be reflowed after the
                // button is gone.
                MetroWidget parent = _googlePlayButton.Parent;
                _googlePlayButton.Destroy();
                _googlePlayButton = null;
                parent.Reflow();
            }
        }
    }

    private void OnSocialLogout(SocialPlatformType platform, ISocialLogin login)
    {
        if (platform == SocialPlatformType.facebook)
        {
            UpdateFacebookButton();
        }
    }

    /// <summary>
    /// Example: logged out gives login button shown, like button hidden and mass 1. Logged in with
    /// the reward already collected hides both buttons and sets mass 0.01. Logged in with the
    /// reward not collected and the options flag on shows only the like button.
    /// </summary>
    private void UpdateFacebookButton()
    {
        bool isFacebookLoggedIn = SocialManager.Instance.Facebook.GetLogin().IsLoggedIn();
        bool showFacebookLikeRewardInButton = !AutoSingleton<GameStateLocalManager>.Instance.State.Profile.IsFacebookLikeRewardCollected
                                              && Databases.KeyValueDB.Get(KeyValues.FACEBOOK_LIKE_OPTIONS_ENABLE, true)
                                              && isFacebookLoggedIn;

        _facebookBtn.SetActive(!isFacebookLoggedIn);
        _facebookLikeBtn.SetActive(showFacebookLikeRewardInButton);

        // 0.01 rather than 0 shrinks the row almost to nothing, and the reflow applies the new
        // size at once.
        _facebookSpacer.SetMass(showFacebookLikeRewardInButton || !isFacebookLoggedIn ? 1f : 0.01f);
        _facebookSpacer.Parent.Reflow();
    }
}
