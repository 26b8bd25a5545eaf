using System;
using UnityEngine;

public class MenuCloudSettings : MenuContent
{
    private MetroLayout _contentPanel;

    private Action _onPopupConfirmation;

    public static MenuCloudSettings Create()
    {
        GameObject gameObject = new GameObject("MenuCloudSettings");
        return (MenuCloudSettings)gameObject.AddComponent<MenuCloudSettings>().Setup();
    }

    public MenuCloudSettings Setup()
    {
        MetroLayout metroLayout = MetroLayout.Create(Direction.vertical);
        Add(metroLayout);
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
        // Returns to the options tab and pushes a fresh settings screen rather than reusing an
        // earlier one.
        MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.options);
        MenuContainer.Instance.AddContent(MenuSettings.Create(), WidgetTabsBar.Tabs.options);
    }

    /// <summary>
    /// Backend and login events are only listened to while enabled; each handler rebuilds the
    /// panel.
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
        // Unhooks alert handlers in case the screen is torn down while a confirmation is still
        // open.
        UnregisterAlert();
        base.Cleanup();
    }

    private void SetupContentPanel()
    {
        // Rebuilds from scratch, so repeated refreshes do not stack duplicate widgets.
        _contentPanel.Clear();
        MetroLayout metroLayout = MetroLayout.Create(Direction.vertical);
        _contentPanel.Add(metroLayout);
        metroLayout.SetMass(6f);
        metroLayout.SetPadding(1f, 0f);
        Identity latestSessionIdentity = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity;
        // The anonymous flag is computed even when no identity exists, but the account block is
        // only built for a non-null identity.
        bool flag = latestSessionIdentity == null || latestSessionIdentity.IsAnonymous();
        if (latestSessionIdentity != null)
        {
            metroLayout.Add(CreateAccountContent("txt_cloudCurrentIdentity", latestSessionIdentity, flag, isLocalIdentity: true));
        }

        metroLayout.Add(MetroSpacer.Create(1f));
        MetroLayout metroLayout2 = MetroLayout.Create(Direction.horizontal);
        _contentPanel.Add(metroLayout2);
        metroLayout2.SetPadding(3f, 0.2f);
        MetroButton w = CreateFacebookButton();
        metroLayout2.Add(w);
        MetroButton w2 = CreateGoogleButton();
        metroLayout2.Add(w2);
        // Overrides the padding set above; the final call is the one that takes effect.
        metroLayout2.SetPadding(0.2f, 0.2f);
    }

    private MetroLayout CreateAccountContent(string title, Identity identity, bool isCurrentAccountAnonymous, bool isLocalIdentity)
    {
        MetroLayout metroLayout = MetroLayout.Create(Direction.vertical);
        metroLayout.SetPadding(0f, 0.5f);
        MetroLayout metroLayout2 = MetroLayout.Create(Direction.vertical);
        metroLayout.Add(metroLayout2);
        MetroLabel w = MetroLabel.Create(MetroStyle.Default, StringLocalizationExtension.Localize(title).Wrap(40));
        metroLayout2.Add(w);
        float num = 1f;
        float num2 = 4f;
        float num3 = 0f;
        float num4 = 0f;
        float num5 = 0f;
        MetroLayout metroLayout3 = MetroLayout.Create(MetroStyle.CloudOptions, Direction.vertical);
        metroLayout2.Add(metroLayout3);
        MetroLayout metroLayout4 = MetroLayout.Create(Direction.vertical);
        metroLayout4.SetPadding(1f, 0f);
        metroLayout3.Add(metroLayout4);
        if (identity != null)
        {
            string w2 = ((identity.ValnevexIdentity != null) ? identity.ValnevexIdentity.PublicId : "-");
            metroLayout4.Add(MetroLabel.Create(MetroStyle.CloudOptions, "ID: " + w2));
            MetroWidget w3 = CreatePlayerInfo(identity);
            w3.SetMass(3f);
            metroLayout4.Add(w3);
            string text = identity.FacebookId ?? string.Empty;
            string text2 = AutoSingleton<SocialManager>.Instance.Facebook.GetLogin().GetUserName(text);
            // Prefer the name the live login reports; fall back to the name stored on the identity
            // only when the live lookup is empty.
            text2 = ((!string.IsNullOrEmpty(text2) || string.IsNullOrEmpty(identity.FacebookName)) ? text2 : identity.FacebookName);
            // Marks this row as the account currently signed in on the device, which changes the
            // label style.
            bool isCurrentIdentity = text == AutoSingleton<SocialManager>.Instance.Facebook.GetLogin().GetUser().Id;
            MetroWidget metroWidget = CreateSocialInfoWidget(text, text2, MenuSpriteID.ICONFACEBOOK, isCurrentIdentity);
            if (metroWidget != null)
            {
                metroLayout4.Add(metroWidget);
                num3 = 1f;
            }

            string text3 = identity.GameCenterId ?? string.Empty;
            string text4 = AutoSingleton<SocialLoginGameCenter>.Instance.GetUserName(text3);
            text4 = ((!string.IsNullOrEmpty(text4) || string.IsNullOrEmpty(identity.GameCenterAlias)) ? text4 : identity.GameCenterAlias);
            isCurrentIdentity = text3 == AutoSingleton<SocialLoginGameCenter>.Instance.GetUser().Id;
            metroWidget = CreateSocialInfoWidget(text3, text4, MenuSpriteID.ICONGAMECENTER, isCurrentIdentity);
            if (metroWidget != null)
            {
                metroLayout4.Add(metroWidget);
                num4 = 1f;
            }

            string text5 = identity.GoogleId ?? string.Empty;
            string text6 = AutoSingleton<SocialLoginGooglePlay>.Instance.GetUserName(text5);
            text6 = ((!string.IsNullOrEmpty(text6) || string.IsNullOrEmpty(identity.GoogleName)) ? text6 : identity.GoogleName);
            isCurrentIdentity = text5 == AutoSingleton<SocialLoginGooglePlay>.Instance.GetUser().Id;
            metroWidget = CreateSocialInfoWidget(text5, text6, MenuSpriteID.ICONGOOGLEPLAY, isCurrentIdentity);
            if (metroWidget != null)
            {
                metroLayout4.Add(metroWidget);
                num5 = 1f;
            }

            // Each linked social row adds a fifth of the panel mass on top of the base 1: with two
            // of the three logins present, mass is 1 + 2/(4+1) = 1.4.
            num += (num3 + num4 + num5) / (num2 + 1f);
        }

        // Only non-local identities get a transfer-links button; the current account built from
        // SetupContentPanel passes true and never shows it.
        if (!isLocalIdentity)
        {
            float mass = 3f;
            MetroLayout metroLayout5 = MetroLayout.Create(Direction.horizontal);
            metroLayout4.Add(metroLayout5);
            metroLayout5.SetMass(mass);
            Identity identity2 = identity;
            metroLayout5.Add(CreateDeleteButton(identity2));
        }

        metroLayout.SetMass(num);
        metroLayout3.SetMass(num2);
        return metroLayout;
    }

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
        int xP = player.GetXP();
        MetroLabel result = MetroLabel.Create(MetroStyle.CloudOptions, string.Format(StringLocalizationExtension.Localize("txt_accountTotalXP"), xP.ToString()));
        return result;
    }

    private MetroWidget CreateGoldBar(Identity profileIdentity)
    {
        int goldBarCount = GetGoldBarCount(profileIdentity);
        MetroWidgetInventory metroWidgetInventory = MetroWidgetInventory.Create(new LootItemAmount(LootItemFactory.LOOT_GOLD, goldBarCount), 0.35f, Direction.horizontal, false, trunc: true);
        metroWidgetInventory.SetAlignment(MetroAlign.Left);
        return metroWidgetInventory;
    }

    private MetroWidget CreateSocialInfoWidget(string id, string username, string iconName, bool isCurrentIdentity)
    {
        id = id ?? string.Empty;
        username = username ?? string.Empty;
        // Returns null when both id and name are empty, so callers must null-check and skip the
        // row; a missing login adds no mass.
        if (id != string.Empty || username != string.Empty)
        {
            MetroGlue metroGlue = MetroGlue.Create(Direction.horizontal);
            metroGlue.SetAlignment(MetroAlign.Left);
            MetroIcon w = MetroIcon.Create(iconName, 0.5f);
            metroGlue.Add(w);
            // Shows the username when known, otherwise the raw id.
            MetroLabel w2 = MetroLabel.Create(new MetroStyleCloudOptions(MetroAlign.Center, isCurrentIdentity), string.IsNullOrEmpty(username) ? id : username);
            metroGlue.Add(w2);
            return metroGlue;
        }

        return null;
    }

    private MetroButton CreateFacebookButton()
    {
        Action action;
        string text;
        // Label and action are fixed when the button is built; after login or logout the refresh
        // handlers rebuild it with the new state.
        if (AutoSingleton<SocialManager>.Instance.Facebook.GetLogin().IsLoggedIn())
        {
            text = "txt_menuLogout";
            action = delegate
            {
                AutoSingleton<SocialManager>.Instance.Facebook.GetLogin().Logout();
            };
        }
        else
        {
            text = "txt_menuLogin";
            action = delegate
            {
                AutoSingleton<SocialManager>.Instance.Facebook.GetLogin().Login(null, null);
            };
        }

        MetroButton metroButton = WidgetIconButton.Create(text, MenuSkin.ColorButtonBlue, MenuSpriteID.ICONFACEBOOK, 0.8f, MenuSkin.FontMedium);
        metroButton.OnButtonClicked += action;
        return metroButton;
    }

    private MetroButton CreateGoogleButton()
    {
        Action action;
        string text;
        if (AutoSingleton<SocialManager>.Instance.GooglePlay.GetLogin().IsLoggedIn())
        {
            text = "txt_menuLogout";
            action = delegate
            {
                AutoSingleton<SocialManager>.Instance.GooglePlay.GetLogin().Logout();
            };
        }
        else
        {
            text = "txt_menuLogin";
            action = delegate
            {
                AutoSingleton<SocialManager>.Instance.GooglePlay.GetLogin().Login(null, null);
            };
        }

        MetroButton metroButton = WidgetIconButton.Create(text, MenuSkin.ColorButtonRed, MenuSpriteID.ICONGOOGLEPLAY, 0.8f, MenuSkin.FontMedium);
        metroButton.OnButtonClicked += action;
        return metroButton;
    }

    private void RefreshLayout()
    {
        // Skips rebuilding while inactive, so events received off-screen leave the panel as it was
        // last built.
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

    private MetroWidget CreateDeleteButton(Identity identity)
    {
        if (!string.IsNullOrEmpty(identity.GetValnevexId()))
        {
            MetroButton metroButton = MetroButton.Create("txt_cloudTransferLinksButton");
            metroButton.SetPadding(0f);
            metroButton.OnButtonClicked += delegate
            {
                // The pending action is stored before the alert is shown, so the confirm handler
                // can run it once and then clear it.
                _onPopupConfirmation = delegate
                {
                    AutoSingleton<BackendTransferLinksManager>.Instance.DeleteLinks(identity.GetValnevexId());
                };
                bool flag = true;
                if (flag)
                {
                    // Alert handlers are hooked only while a confirmation is open and removed on
                    // either answer, so other screens' alerts do not trigger this action.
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
        SocialFacebook.ShowAlertOnNoInternet();
    }

    private void OnAlertButtonClicked(string button)
    {
        // The clicked button arrives as its localized caption, so it is compared against the
        // localized positive label rather than the key.
        if (button == StringLocalizationExtension.Localize("txt_cloudConflictConfirmationButtonPositive") && _onPopupConfirmation != null)
        {
            _onPopupConfirmation();
        }

        // Any answer, including the negative button, discards the pending action so a later alert
        // cannot replay it.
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

    private PlayerLevel GetPlayerLevel(Identity identity)
    {
        int level = 0;
        if (identity != null)
        {
            Identity latestSessionIdentity = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity;
            // Level is only known for the account in the current session; any other identity shows
            // level 0. Assumes a session identity exists whenever identity is non-null.
            bool flag = identity.GetValnevexId() == latestSessionIdentity.GetValnevexId();
            if (flag)
            {
                return AutoSingleton<PlayerLevelManager>.Instance.Current;
            }
        }

        return new PlayerLevel(level);
    }

    private int GetGoldBarCount(Identity identity)
    {
        int num = 0;
        if (identity != null)
        {
            LootItem lootItem = LootItemFactory.Create(LootItemFactory.LOOT_GOLD);
            Identity latestSessionIdentity = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity;
            // Gold is read from local inventory only for the current session's account; other
            // identities show 0.
            bool flag = latestSessionIdentity.GetValnevexId() == identity.GetValnevexId();
            if (flag)
            {
                return AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.GetAmount(lootItem.Id);
            }
        }

        return num;
    }
}
