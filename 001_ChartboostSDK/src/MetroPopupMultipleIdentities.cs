/*
 * Builds a full-screen popup that lists account identities in a vertical slider, one card each,
 * showing a local or cloud label, linked social names, level, XP, car count and gold, plus buttons
 * to select an identity or to transfer its links. Setup builds everything in one call and returns
 * the page. Each button stores its action in _onPopupConfirmation and then either runs it at once
 * or shows a native alert first. The alert path subscribes OnAlertButtonClicked and
 * OnAlertCancelled through RegisterAlert; both handlers clear the pending action and unsubscribe,
 * and Cleanup also unsubscribes. A confirmed action pops the menu stack before calling the
 * caller's callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MetroPopupMultipleIdentities : MetroPopupPage
{
    /// <summary>
    /// Single pending action shared by the buttons of every card. A later click replaces an earlier
    /// one that has not been confirmed. It is cleared after it runs, and when the alert is answered
    /// or cancelled.
    /// </summary>
    private Action _onPopupConfirmation;
    public MetroPopupMultipleIdentities()
    {
    }

    /// <summary>
    /// currentValnevexId is compared with each identity's GetValnevexId to decide whether that card
    /// gets a transfer button. Both callbacks receive the chosen identity only after this page has
    /// been popped.
    /// </summary>
    public MetroPopupMultipleIdentities Setup(List<Identity> identities, Action<Identity> onIdentitySelected, Action<Identity> onIdentityDelete, string currentValnevexId)
    {
        AddBackground(new MetroBackgroundSolid(Color.black));

        MetroLayout main = MetroLayout.Create(Direction.vertical);
        Add(main);

        // ---- Title ----
        main.Add(MetroLabel.Create(MetroStyle.Title, "txt_accountCloudConflictTitle"));

        // ---- Subtitle ----
        var localized = "txt_accountCloudConflictMsg".Localize();

        // Computed once for the whole list and read by every select button. Picking a
        // non-anonymous identity while any anonymous one is listed asks for confirmation first.
        bool isAnonymousAccountPresent = identities.Exists(p => p.IsAnonymous());

        // The localized message is wrapped at 30 before being placed in the subtitle label.
        var wrapped = localized.Wrap(30);
        MetroLabel content = MetroLabel.Create(MetroStyle.SubTitle, wrapped);
        main.Add(content);

        // ---- Central viewport ----
        MetroLayout centerZone = MetroLayout.Create(Direction.vertical);
        centerZone.SetMass(8f);
        main.Add(centerZone);

        MetroViewport carouselViewport = MetroViewport.Create(MetroStyle.Transparent, 14);
        centerZone.Add(carouselViewport);

        // ---- Carousel for identities ----
        MetroSlider carousel = MetroSlider.Create(Direction.vertical, 2.2f, false);
        carouselViewport.Add(carousel);

        // Mass values for the three stacked sections of a card, applied the same way to every
        // card.
        float massUsername = 2f;
        float massSocial = 2f;
        float massStats = 3f;

        foreach (Identity identity in identities)
        {
            // The click lambdas capture this per-iteration copy instead of the loop variable, so
            // each card's handlers keep their own identity whatever the compiler's foreach capture
            // rules.
            Identity iCopy = identity;

            MetroLayout zone = MetroLayout.Create(MetroStyle.MultipleIdentities, Direction.vertical);
            carousel.Add(zone);

            // ---- User name zone ----
            string displayName = "txt_accountLocal";
            // Anonymous identities get the local label key; every other identity gets the cloud
            // label key.
            if (!identity.IsAnonymous())
            {
                displayName = "txt_accountCloud";
            }

            MetroWidget usernameZone = MetroLabel.Create(displayName).SetMass(massUsername);
            zone.Add(usernameZone);

            // ---- Social zone ----
            MetroLayout socialZone = MetroLayout.Create(Direction.vertical);
            zone.Add(socialZone);

            // A missing id becomes the empty string before the name lookup and before the
            // comparison with the signed-in user's Id.
            string facebookId = identity.FacebookId ?? string.Empty;
            string username = AutoSingleton<SocialLoginFacebook>.Instance.GetUserName(facebookId);
            // Falls back to the name stored on the identity when the live lookup returns nothing.
            // If both are empty, CreateSocialInfoWidget returns null and no row is added for this
            // network.
            username = string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(identity.FacebookName) ? identity.FacebookName : username;
            bool isCurrentIdentity = facebookId == AutoSingleton<SocialLoginFacebook>.Instance.GetUser().Id;
            MetroWidget socialInfoWidget = CreateSocialInfoWidget(username, MenuSpriteID.ICONFACEBOOK, isCurrentIdentity);
            if (socialInfoWidget != null)
            {
                socialZone.Add(socialInfoWidget);
            }

            // Game center
            string gameCenterId = identity.GameCenterId ?? string.Empty;
            string alias = AutoSingleton<SocialLoginGameCenter>.Instance.GetUserName(gameCenterId);
            alias = string.IsNullOrEmpty(alias) && !string.IsNullOrEmpty(identity.GameCenterAlias) ? identity.GameCenterAlias : alias;
            isCurrentIdentity = gameCenterId == AutoSingleton<SocialLoginGameCenter>.Instance.GetUser().Id;
            socialInfoWidget = CreateSocialInfoWidget(alias, MenuSpriteID.ICONGAMECENTER, isCurrentIdentity);
            if (socialInfoWidget != null)
            {
                socialZone.Add(socialInfoWidget);
            }

            //Google Play
            string googleId = identity.GoogleId ?? string.Empty;
            string googleName = AutoSingleton<SocialLoginGooglePlay>.Instance.GetUserName(googleId);
            googleName = string.IsNullOrEmpty(googleName) && !string.IsNullOrEmpty(identity.GoogleName) ? identity.GoogleName : googleName;
            isCurrentIdentity = googleId == AutoSingleton<SocialLoginGooglePlay>.Instance.GetUser().Id;
            socialInfoWidget = CreateSocialInfoWidget(googleName, MenuSpriteID.ICONGOOGLEPLAY, isCurrentIdentity);
            if (socialInfoWidget != null)
            {
                socialZone.Add(socialInfoWidget);
            }

            socialZone.SetMass(massSocial);

            // ---- Stats zone ----
            var statsZone = MetroLayout.Create(Direction.horizontal).SetMass(massStats);
            zone.Add(statsZone);

            MetroGlue statsGlue = MetroGlue.Create(Direction.vertical);
            statsZone.Add(statsGlue);

            // An identity without a profile shows 0 XP. GetCarCount and CreateGoldBarWidget apply
            // the same rule, giving 0 cars and 0 gold.
            int currentXP = identity.Profile == null ? 0 : identity.Profile.XP.Value;
            PlayerLevel playerLevel = new PlayerLevel(currentXP);

            // Each localized string is a format pattern that takes the number as its single
            // argument.
            string text = string.Format("txt_accountLevel".Localize(), playerLevel.Level.ToString());
            MetroLabel labelLevel = MetroLabel.Create(MetroStyle.MultipleIdentities, text);
            statsGlue.Add(labelLevel);

            text = string.Format("txt_accountTotalXP".Localize(), playerLevel.GetXP().ToString());
            MetroLabel labelTotalXP = MetroLabel.Create(MetroStyle.MultipleIdentities, text);
            statsGlue.Add(labelTotalXP);

            text = string.Format("txt_accountCars".Localize(), GetCarCount(identity).ToString());
            MetroLabel labelCarCount = MetroLabel.Create(MetroStyle.MultipleIdentities, text);
            statsGlue.Add(labelCarCount);

            MetroWidget goldBarWidget = CreateGoldBarWidget(identity);
            statsGlue.Add(goldBarWidget);

            MetroLayout buttonZone = MetroLayout.Create(Direction.horizontal);
            statsZone.Add(buttonZone);
            buttonZone.SetPadding(0.2f, 0.2f);

            // ---- ValneVex identity transfer button ----
            if (!string.IsNullOrEmpty(identity.GetValnevexId()) && identity.GetValnevexId() != currentValnevexId)
            {
                MetroButton btnValneVex = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontDefault), "txt_cloudTransferLinksButton");
                buttonZone.Add(btnValneVex);
                btnValneVex.SetPadding(0.1f, 0f);

                // ---- Button click ----
                btnValneVex.OnButtonClicked += () =>
                {
                    // Overwrites any pending action. The delete callback runs only if the alert's
                    // positive button is pressed.
                    _onPopupConfirmation = () =>
                    {
                        AutoSingleton<MetroMenuStack>.Instance.Pop();
                        onIdentityDelete(iCopy);
                    };
                    // Handlers are subscribed before Show, so they are in place when the alert
                    // reports its result.
                    RegisterAlert();
                    NativeAlert.Show("txt_cloudConflictConfirmationTitle", "txt_cloudTransferLinksConfirmationMsg", "txt_cloudConflictConfirmationButtonPositive", "txt_cloudConflictConfirmationButtonNegative");
                };
            }

            // MMs identity selection button
            MetroButton btnMM = MetroButton.Create("txt_select");
            buttonZone.Add(btnMM);
            btnMM.SetPadding(0.1f, 0f);

            // ---- Button click ----
            btnMM.OnButtonClicked += () =>
            {
                _onPopupConfirmation = () =>
                {
                    AutoSingleton<MetroMenuStack>.Instance.Pop();
                    onIdentitySelected(iCopy);
                };

                // Example: with one anonymous and one cloud identity listed, selecting the cloud
                // one shows the alert, while selecting the anonymous one applies immediately.
                if (iCopy.IsAnonymous() == false && isAnonymousAccountPresent)
                {
                    RegisterAlert();
                    NativeAlert.Show("txt_cloudConflictConfirmationTitle", "txt_cloudConflictConfirmationMsg", "txt_cloudConflictConfirmationButtonPositive", "txt_cloudConflictConfirmationButtonNegative");
                }
                else
                {
                    _onPopupConfirmation();
                    // Cleared after the direct run so that a later alert answer cannot replay it.
                    _onPopupConfirmation = null;
                }
            };
        }

        return this;
    }

    public override void Layout(Rect zone)
    {
        base.Layout(zone);
    }

    /// <summary>
    /// Reads the gold amount from the profile's loot inventory, using 0 when there is no profile,
    /// and shows it as a horizontal inventory widget whose label uses the small font.
    /// </summary>
    private MetroWidget CreateGoldBarWidget(Identity profileIdentity)
    {
        int gold = 0;
        if (profileIdentity.Profile != null)
        {
            gold = profileIdentity.Profile.LootInventory.GetAmount(LootItemFactory.LOOT_GOLD);
        }

        MetroGlue glue = MetroGlue.Create(Direction.horizontal);
        MetroWidgetInventory inventory = MetroWidgetInventory.Create(
            new LootItemAmount(LootItemFactory.LOOT_GOLD, gold),
            0.35f, Direction.horizontal, true, false);
        inventory.GetLabel().SetFont(MenuSkin.FontSmall);
        glue.Add(inventory);
        return glue;
    }

    private int GetCarCount(Identity i)
    {
        if (i.Profile != null)
        {
            return i.Profile.CarInventory.Count;
        }
        return 0;
    }

    /// <summary>
    /// Returns null for a null or empty name, so callers must check the result. Otherwise it
    /// returns a row with the network icon and the name, truncated to 26 and prefixed with a space.
    /// </summary>
    private MetroWidget CreateSocialInfoWidget(string username, string iconName, bool isCurrentIdentity)
    {
        username = username ?? string.Empty;
        if (username != string.Empty)
        {
            MetroGlue glue = MetroGlue.Create(Direction.horizontal);

            MetroIcon icon = MetroIcon.Create(iconName, 0.6f);
            glue.Add(icon);

            MetroLabel label = MetroLabel.Create(MetroStyle.MultipleIdentities, string.Format(" {0}", username.Trunc(26)));
            glue.Add(label);

            return glue;
        }

        return null;
    }

    /// <summary>
    /// NativeAlert's events are static, so handlers are removed on teardown to stop them calling
    /// into this page afterwards.
    /// </summary>
    protected override void Cleanup()
    {
        UnregisterAlert();
        base.Cleanup();
    }

    /// <summary>
    /// The button argument is matched against the localized positive caption. Any other button only
    /// clears the pending action. Both outcomes unsubscribe, so a single answer is handled once.
    /// </summary>
    private void OnAlertButtonClicked(string button)
    {
        if (button == "txt_cloudConflictConfirmationButtonPositive".Localize())
        {
            if (_onPopupConfirmation != null)
                _onPopupConfirmation();
        }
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

    /// <summary>
    /// Removing a handler that is not subscribed does nothing for C# events, so Cleanup can call
    /// this even when no alert was shown.
    /// </summary>
    private void UnregisterAlert()
    {
        NativeAlert.AlertButtonClickedEvent -= OnAlertButtonClicked;
        NativeAlert.AlertCancelledEvent -= OnAlertCancelled;
    }
}
