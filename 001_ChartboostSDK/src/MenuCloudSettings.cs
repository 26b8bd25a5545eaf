/*
 * Builds the cloud-account settings screen: the panel for the current session identity (public ID,
 * level, XP, gold and linked social accounts) and a row of Facebook and Google login or logout
 * buttons. Setup builds the outer layout once, and SetupContentPanel clears and refills the framed
 * content panel. OnEnable subscribes to login, logout, session-identity and transfer-link events,
 * and each of them rebuilds the panel through RefreshLayout. The transfer-link delete asks for
 * confirmation first: the pending action is stored in _onPopupConfirmation and run or dropped by
 * the native alert callbacks, which are subscribed only while an alert is open.
 */
using System;
using UnityEngine;

public class MenuCloudSettings : MenuContent
{
    /// <summary>
    /// Framed panel that SetupContentPanel empties and refills on every refresh; the outer layout
    /// around it is built only once.
    /// </summary>
    private MetroLayout _contentPanel;

    /// <summary>
    /// Pending delete action, set when the transfer-links button is pressed and cleared by either
    /// alert callback, whether or not it was run.
    /// </summary>
    private Action _onPopupConfirmation;

    /// <summary>
    /// Creates a new GameObject with this component and returns it already built by Setup.
    /// </summary>
    public static MenuCloudSettings Create()
    {
        GameObject gameObject = new GameObject("MenuCloudSettings");
        return gameObject.AddComponent<MenuCloudSettings>().Setup();
    }

    public MenuCloudSettings Setup()
    {
        MetroLayout metroLayout = MetroLayout.Create(Direction.vertical);
        Add(metroLayout);
        // The content panel is built before the spacer, so it sits above the 0.1 fixed-size gap.
        _contentPanel = MetroLayout.Create(MetroStyle.FramedLayout, Direction.vertical);
        metroLayout.Add(_contentPanel);
        SetupContentPanel();
        metroLayout.Add(MetroSpacer.Create().SetFixedSize(0.1f));
        return this;
    }

    public override MetroWidget Navigation()
    {
        return TitleWithBackButton("txt_accountCloudSettings");
    }

    public override void OnBackButton()
    {
        MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.options);
        // Switches to the options tab and then pushes a new settings menu into it.
        MenuContainer.Instance.AddContent(MenuSettings.Create(), WidgetTabsBar.Tabs.options);
    }

    /// <summary>
    /// The event subscriptions follow the component's enabled state, so a disabled menu gets no
    /// refresh callbacks; OnDisable removes exactly the five handlers added here.
    /// </summary>
    private void OnEnable()
    {
        SocialManager.OnLoginEvent += OnSocialLogin;
        SocialManager.OnLogoutEvent += OnSocialLogout;
        BackendSessionManager.SessionIdentityUpdatedEvent += SessionIdentityUpdated;
        BackendTransferLinksManager.TransferLinksCompletedEvent += OnTransferLinksCompleted;
        BackendTransferLinksManager.TransferLinksErrorEvent += OnTransferLinksError;
    }

    private void OnDisable()
    {
        SocialManager.OnLoginEvent -= OnSocialLogin;
        SocialManager.OnLogoutEvent -= OnSocialLogout;
        BackendSessionManager.SessionIdentityUpdatedEvent -= SessionIdentityUpdated;
        BackendTransferLinksManager.TransferLinksCompletedEvent -= OnTransferLinksCompleted;
        BackendTransferLinksManager.TransferLinksErrorEvent -= OnTransferLinksError;
    }

    protected override void Cleanup()
    {
        // Removes the alert handlers in case the menu is torn down while a confirmation alert is
        // still open.
        UnregisterAlert();
        base.Cleanup();
    }

    private void SetupContentPanel()
    {
        // Clearing first lets RefreshLayout call this again without duplicating widgets.
        _contentPanel.Clear();
        MetroLayout accountLayout = MetroLayout.Create(Direction.vertical);
        _contentPanel.Add(accountLayout);
        accountLayout.SetMass(6f);
        accountLayout.SetPadding(1f, 0f);
        Identity latestSessionIdentity = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity;
        // A missing identity counts as anonymous.
        bool isCurrentAccountAnonymous = latestSessionIdentity == null || latestSessionIdentity.IsAnonymous();
        // With no session identity, the account section holds only the spacer and the login
        // buttons are still shown.
        if (latestSessionIdentity != null)
        {
            // isLocalIdentity is true here, so CreateAccountContent adds no delete button for the
            // current identity.
            accountLayout.Add(CreateAccountContent("txt_cloudCurrentIdentity", latestSessionIdentity, isCurrentAccountAnonymous, isLocalIdentity: true));
        }

        accountLayout.Add(MetroSpacer.Create(1f));
        MetroLayout loginButtonsLayout = MetroLayout.Create(Direction.horizontal);
        _contentPanel.Add(loginButtonsLayout);
        loginButtonsLayout.SetPadding(3f, 0.2f);
        MetroButton facebookButton = CreateFacebookButton();
        loginButtonsLayout.Add(facebookButton);
        MetroButton googleButton = CreateGoogleButton();
        loginButtonsLayout.Add(googleButton);
        loginButtonsLayout.SetPadding(0.2f, 0.2f);
    }

    /// <summary>
    /// Builds a titled block with an info column holding ID, player stats and one row per linked
    /// social account, plus a delete button when isLocalIdentity is false. Its mass grows with the
    /// number of social rows shown.
    /// </summary>
    private MetroLayout CreateAccountContent(string title, Identity identity, bool isCurrentAccountAnonymous, bool isLocalIdentity)
    {
        MetroLayout contentLayout = MetroLayout.Create(Direction.vertical);
        contentLayout.SetPadding(0f, 0.5f);
        MetroLayout titledLayout = MetroLayout.Create(Direction.vertical);
        contentLayout.Add(titledLayout);
        MetroLabel titleLabel = MetroLabel.Create(MetroStyle.Default, StringLocalizationExtension.Localize(title).Wrap(40));
        titledLayout.Add(titleLabel);
        float contentMass = 1f;
        float optionsMass = 4f;
        float facebookRows = 0f;
        float gameCenterRows = 0f;
        float googleRows = 0f;
        MetroLayout optionsPanel = MetroLayout.Create(MetroStyle.CloudOptions, Direction.vertical);
        titledLayout.Add(optionsPanel);
        MetroLayout infoLayout = MetroLayout.Create(Direction.vertical);
        infoLayout.SetPadding(1f, 0f);
        optionsPanel.Add(infoLayout);
        if (identity != null)
        {
            // Shows "-" when the identity has no ValnevexIdentity.
            string publicId = ((identity.ValnevexIdentity != null) ? identity.ValnevexIdentity.PublicId : "-");
            infoLayout.Add(MetroLabel.Create(MetroStyle.CloudOptions, "ID: " + publicId));
            MetroWidget playerInfo = CreatePlayerInfo(identity);
            playerInfo.SetMass(3f);
            infoLayout.Add(playerInfo);
            string facebookId = identity.FacebookId ?? string.Empty;
            string facebookName = AutoSingleton<SocialManager>.Instance.Facebook.GetLogin().GetUserName(facebookId);
            // Prefers the name from the live Facebook login and falls back to the name stored on
            // the identity only when the live name is empty.
            facebookName = ((!string.IsNullOrEmpty(facebookName) || string.IsNullOrEmpty(identity.FacebookName)) ? facebookName : identity.FacebookName);
            // Marks the row as current when the stored ID equals the logged-in user's ID; the
            // style passes this flag on.
            bool isCurrentIdentity = facebookId == AutoSingleton<SocialManager>.Instance.Facebook.GetLogin().GetUser().Id;
            MetroWidget metroWidget = CreateSocialInfoWidget(facebookId, facebookName, MenuSpriteID.ICONFACEBOOK, isCurrentIdentity);
            // A null widget means both ID and name were empty, so no row is shown and the row
            // count stays 0.
            if (metroWidget != null)
            {
                infoLayout.Add(metroWidget);
                facebookRows = 1f;
            }

            string gameCenterId = identity.GameCenterId ?? string.Empty;
            string gameCenterName = AutoSingleton<SocialLoginGameCenter>.Instance.GetUserName(gameCenterId);
            gameCenterName = ((!string.IsNullOrEmpty(gameCenterName) || string.IsNullOrEmpty(identity.GameCenterAlias)) ? gameCenterName : identity.GameCenterAlias);
            isCurrentIdentity = gameCenterId == AutoSingleton<SocialLoginGameCenter>.Instance.GetUser().Id;
            metroWidget = CreateSocialInfoWidget(gameCenterId, gameCenterName, MenuSpriteID.ICONGAMECENTER, isCurrentIdentity);
            if (metroWidget != null)
            {
                infoLayout.Add(metroWidget);
                gameCenterRows = 1f;
            }

            string googleId = identity.GoogleId ?? string.Empty;
            string googleName = AutoSingleton<SocialLoginGooglePlay>.Instance.GetUserName(googleId);
            googleName = ((!string.IsNullOrEmpty(googleName) || string.IsNullOrEmpty(identity.GoogleName)) ? googleName : identity.GoogleName);
            isCurrentIdentity = googleId == AutoSingleton<SocialLoginGooglePlay>.Instance.GetUser().Id;
            metroWidget = CreateSocialInfoWidget(googleId, googleName, MenuSpriteID.ICONGOOGLEPLAY, isCurrentIdentity);
            if (metroWidget != null)
            {
                infoLayout.Add(metroWidget);
                googleRows = 1f;
            }

            // Each shown social row adds 1/(optionsMass + 1) to the block's mass: with all three
            // rows, 1 + 3/5 = 1.6; with only Facebook, 1 + 1/5 = 1.2.
            contentMass += (facebookRows + gameCenterRows + googleRows) / (optionsMass + 1f);
        }

        if (!isLocalIdentity)
        {
            float mass = 3f;
            MetroLayout deleteButtonLayout = MetroLayout.Create(Direction.horizontal);
            infoLayout.Add(deleteButtonLayout);
            deleteButtonLayout.SetMass(mass);
            deleteButtonLayout.Add(CreateDeleteButton(identity));
        }

        contentLayout.SetMass(contentMass);
        optionsPanel.SetMass(optionsMass);
        return contentLayout;
    }

    /// <summary>
    /// Stacks level, total XP and gold for the identity; level and gold come from live local data
    /// only when it is the session identity.
    /// </summary>
    private MetroWidget CreatePlayerInfo(Identity identity)
    {
        MetroLayout metroLayout = MetroLayout.Create(Direction.vertical);
        PlayerLevel playerLevel = GetPlayerLevel(identity);
        metroLayout.Add(CreateLevelLabel(playerLevel));
        metroLayout.Add(CreateXPLabel(playerLevel));
        metroLayout.Add(CreateGoldBar(identity));
        return metroLayout;
    }

    private MetroLabel CreateLevelLabel(PlayerLevel player)
    {
        int level = player.Level;
        MetroLabel result = MetroLabel.Create(MetroStyle.CloudOptions, string.Format(StringLocalizationExtension.Localize("txt_accountLevel"), level.ToString()));
        return result;
    }

    private MetroLabel CreateXPLabel(PlayerLevel player)
    {
        int xp = player.GetXP();
        MetroLabel result = MetroLabel.Create(MetroStyle.CloudOptions, string.Format(StringLocalizationExtension.Localize("txt_accountTotalXP"), xp.ToString()));
        return result;
    }

    private MetroWidget CreateGoldBar(Identity profileIdentity)
    {
        int goldBarCount = GetGoldBarCount(profileIdentity);
        MetroWidgetInventory metroWidgetInventory = MetroWidgetInventory.Create(new LootItemAmount(LootItemFactory.LOOT_GOLD, goldBarCount), 0.35f, Direction.horizontal, false, trunc: true);
        metroWidgetInventory.SetAlignment(MetroAlign.Left);
        return metroWidgetInventory;
    }

    /// <summary>
    /// Returns null when both ID and name are null or empty, so callers can skip the row. The label
    /// shows the username, or the ID when there is no username.
    /// </summary>
    private MetroWidget CreateSocialInfoWidget(string id, string username, string iconName, bool isCurrentIdentity)
    {
        id = id ?? string.Empty;
        username = username ?? string.Empty;
        if (id != string.Empty || username != string.Empty)
        {
            MetroGlue metroGlue = MetroGlue.Create(Direction.horizontal);
            metroGlue.SetAlignment(MetroAlign.Left);
            MetroIcon icon = MetroIcon.Create(iconName, 0.5f);
            metroGlue.Add(icon);
            MetroLabel nameLabel = MetroLabel.Create(new MetroStyleCloudOptions(MetroAlign.Center, isCurrentIdentity), string.IsNullOrEmpty(username) ? id : username);
            metroGlue.Add(nameLabel);
            return metroGlue;
        }

        return null;
    }

    /// <summary>
    /// Label and action are fixed when the button is built, from the login state at that moment;
    /// logging in or out raises the SocialManager events, which rebuild the panel so the button
    /// flips.
    /// </summary>
    private MetroButton CreateFacebookButton()
    {
        Action action;
        string labelKey;
        if (AutoSingleton<SocialManager>.Instance.Facebook.GetLogin().IsLoggedIn())
        {
            labelKey = "txt_menuLogout";
            action = delegate
            {
                AutoSingleton<SocialManager>.Instance.Facebook.GetLogin().Logout();
            };
        }
        else
        {
            labelKey = "txt_menuLogin";
            action = delegate
            {
                // Login is called with null for both arguments.
                AutoSingleton<SocialManager>.Instance.Facebook.GetLogin().Login(null, null);
            };
        }

        MetroButton metroButton = WidgetIconButton.Create(labelKey, MenuSkin.ColorButtonBlue, MenuSpriteID.ICONFACEBOOK, 0.8f, MenuSkin.FontMedium);
        metroButton.OnButtonClicked += action;
        return metroButton;
    }

    /// <summary>
    /// Same pattern as the Facebook button, using the Google Play login and the red button color.
    /// </summary>
    private MetroButton CreateGoogleButton()
    {
        Action action;
        string labelKey;
        if (AutoSingleton<SocialManager>.Instance.GooglePlay.GetLogin().IsLoggedIn())
        {
            labelKey = "txt_menuLogout";
            action = delegate
            {
                AutoSingleton<SocialManager>.Instance.GooglePlay.GetLogin().Logout();
            };
        }
        else
        {
            labelKey = "txt_menuLogin";
            action = delegate
            {
                AutoSingleton<SocialManager>.Instance.GooglePlay.GetLogin().Login(null, null);
            };
        }

        MetroButton metroButton = WidgetIconButton.Create(labelKey, MenuSkin.ColorButtonRed, MenuSpriteID.ICONGOOGLEPLAY, 0.8f, MenuSkin.FontMedium);
        metroButton.OnButtonClicked += action;
        return metroButton;
    }

    /// <summary>
    /// Rebuilds only when IsActive() reports true, then reflows so the new widgets are laid out.
    /// </summary>
    private void RefreshLayout()
    {
        if (IsActive())
        {
            SetupContentPanel();
            _contentPanel.Reflow();
        }
    }

    private MetroWidget CreateUseButton(Identity profile, bool isCurrentAccountAnonymous)
    {
        return MetroSpacer.Create();
    }

    /// <summary>
    /// Shows the transfer-links button only when the identity has a non-empty Valnevex ID;
    /// otherwise a spacer keeps the layout slot.
    /// </summary>
    private MetroWidget CreateDeleteButton(Identity identity)
    {
        if (!string.IsNullOrEmpty(identity.GetValnevexId()))
        {
            MetroButton metroButton = MetroButton.Create("txt_cloudTransferLinksButton");
            metroButton.SetPadding(0f);
            metroButton.OnButtonClicked += delegate
            {
                // The ID is read again when the action runs, not when the button is pressed.
                _onPopupConfirmation = delegate
                {
                    AutoSingleton<BackendTransferLinksManager>.Instance.DeleteLinks(identity.GetValnevexId());
                };
                bool askConfirmation = true;
                if (askConfirmation)
                {
                    // Handlers are subscribed before the alert is shown so that the answer is not
                    // missed.
                    RegisterAlert();
                    NativeAlert.Show("txt_cloudConflictConfirmationTitle", "txt_cloudTransferLinksConfirmationMsg", "txt_cloudConflictConfirmationButtonPositive", "txt_cloudConflictConfirmationButtonNegative");
                }
                else
                {
                    _onPopupConfirmation();
                    _onPopupConfirmation = null;
                }
            };
            return metroButton;
        }

        return MetroSpacer.Create();
    }

    private void OnTransferLinksCompleted()
    {
        RefreshLayout();
    }

    private void OnTransferLinksError(string error)
    {
        // The error text is ignored; a no-internet alert is shown instead.
        SocialFacebook.ShowAlertOnNoInternet();
    }

    private void OnAlertButtonClicked(string button)
    {
        // The pressed button is identified by comparing its text with the localized positive
        // label, so the action runs only for that button and only if one is pending.
        if (button == StringLocalizationExtension.Localize("txt_cloudConflictConfirmationButtonPositive") && _onPopupConfirmation != null)
        {
            _onPopupConfirmation();
        }

        // The pending action is cleared and the handlers removed on every answer, so a later alert
        // from elsewhere will not trigger it.
        _onPopupConfirmation = null;
        UnregisterAlert();
    }

    private void OnAlertCancelled()
    {
        _onPopupConfirmation = null;
        UnregisterAlert();
    }

    private void RegisterAlert()
    {
        NativeAlert.AlertButtonClickedEvent += OnAlertButtonClicked;
        NativeAlert.AlertCancelledEvent += OnAlertCancelled;
    }

    private void UnregisterAlert()
    {
        NativeAlert.AlertButtonClickedEvent -= OnAlertButtonClicked;
        NativeAlert.AlertCancelledEvent -= OnAlertCancelled;
    }

    private void OnSocialLogin(SocialPlatformType platform, ISocialLogin login)
    {
        RefreshLayout();
    }

    private void OnSocialLogout(SocialPlatformType platform, ISocialLogin login)
    {
        RefreshLayout();
    }

    private void SessionIdentityUpdated(Identity identity)
    {
        RefreshLayout();
    }

    /// <summary>
    /// Returns the live current level only when the identity's Valnevex ID matches the latest
    /// session identity's; any other identity, or null, gets a new PlayerLevel at level 0.
    /// </summary>
    private PlayerLevel GetPlayerLevel(Identity identity)
    {
        int level = 0;
        if (identity != null)
        {
            Identity latestSessionIdentity = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity;
            if (identity.GetValnevexId() == latestSessionIdentity.GetValnevexId())
            {
                return AutoSingleton<PlayerLevelManager>.Instance.Current;
            }
        }

        return new PlayerLevel(level);
    }

    /// <summary>
    /// Reads the gold amount from the local profile's loot inventory only for the session identity;
    /// any other identity, or null, yields 0.
    /// </summary>
    private int GetGoldBarCount(Identity identity)
    {
        int goldBarCount = 0;
        if (identity != null)
        {
            LootItem lootItem = LootItemFactory.Create(LootItemFactory.LOOT_GOLD);
            Identity latestSessionIdentity = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity;
            if (latestSessionIdentity.GetValnevexId() == identity.GetValnevexId())
            {
                return AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.GetAmount(lootItem.Id);
            }
        }

        return goldBarCount;
    }
}
