/*
 * Builds a menu page that lists the products of one shop as rows in a vertical slider, with extra
 * rows for the "gas" and "gold" shops: a rewarded-video offer, a Facebook like offer and an
 * offerwall button. Setup lays out the page and calls CreateSlider, which fills _productButtons
 * with one buy button per product before the shop tutorial is requested, since the tutorial reads
 * that map. Buy buttons take one of two paths: in-app purchases record _iapId and wait for the
 * purchase-success event, while in-game shop items go through a confirmation popup and
 * GameOpExecutor. Both paths, and the video reward event, end in ShowRewards, whose popup close
 * handler removes the tutorial and runs the caller's success callback.
 */
using System;
using System.Collections.Generic;

public class MenuShopProducts : MenuContent
{
    /// <summary>
    /// Shop key used both to look up the shop config (title, visible item count) and to filter
    /// products by ProductConfig.ShopID.
    /// </summary>
    string _shopID;
    /// <summary>
    /// ID of the in-app purchase started from this page; OnPurchaseSuccessful ignores any purchase
    /// event whose ID differs, and clears it after handling a match.
    /// </summary>
    string _iapId;
    /// <summary>
    /// Slider currently shown in the viewport; replaced as a whole when the slider is rebuilt after
    /// a gas capacity upgrade.
    /// </summary>
    MetroSlider _slider;
    /// <summary>
    /// Optional callback run each time a reward popup opened by this page is closed.
    /// </summary>
    Action _onSuccess;
    MetroWidget _facebookLike;
    /// <summary>
    /// Panel that holds the highlighted product row during the buy tutorial; null when no tutorial
    /// is shown.
    /// </summary>
    WidgetTutorialPanel _widgetTutorial;
    /// <summary>
    /// Maps ProductID to its buy button; filled during CreateSlider and used to find the tutorial
    /// target and disable the other buttons.
    /// </summary>
    Dictionary<string, MetroButton> _productButtons;

    // Navigation
    public override MetroWidget Navigation()
    {
        // The header title comes from the shop config of _shopID, so the ID must be set by Setup
        // before navigation is built.
        return TitleWithBackButton(Databases.ShopDB.GetConfig(_shopID).Title, null, null);
    }

    public override void OnBackButton()
    {
        // While the menu container is in tutorial mode the back button does nothing, which keeps
        // the player on this page until the tutorial ends.
        if(MenuContainer.Instance.TutorialMode)
        {
            return;	
        }

        MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.shop);
    }

    // Create instance
    public static MenuShopProducts Create(string shopID, Action onSuccess = null)
    {
        // A new GameObject named after the type hosts the component; Setup must run before the
        // page is used, since every other method relies on _shopID and the widgets it creates.
        UnityEngine.GameObject go = new UnityEngine.GameObject(typeof(MenuShopProducts).ToString());
        return go.AddComponent<MenuShopProducts>().Setup(shopID, onSuccess);
    }

    public MenuShopProducts Setup(string shopID, Action onSuccess)
    {
        _shopID = shopID;
        _onSuccess = onSuccess;

        // Layout nesting: main vertical layout holding a framed layout and a fixed 0.1 spacer, the
        // framed layout holding a viewport, and the viewport holding the slider.
        MetroLayout mainLayout = MetroLayout.Create(Direction.vertical);
        Add(mainLayout);

        MetroLayout vertLayout = MetroLayout.Create(MetroStyle.FramedLayout, Direction.vertical);
        mainLayout.Add(vertLayout);

        MetroWidget spacer = MetroSpacer.Create().SetFixedSize(0.1f);
        mainLayout.Add(spacer);

        MetroViewport viewport = MetroViewport.Create(12);
        viewport.SetPadding(-0.3f, 0.075f);
        vertLayout.Add(viewport);

        // The slider is built before the tutorial call below because ShowBuyTutorial looks up
        // buttons in _productButtons, which CreateSlider fills.
        _slider = CreateSlider();
        viewport.Add(_slider);

        // ShowBuyTutorial is passed as the callback and receives a flag saying whether the shop
        // tutorial was shown.
        AutoSingleton<TutorialManager>.Instance.MaybeShowTutorial(TutorialType.shop, ShowBuyTutorial, true);

        return this;
    }

    private MetroSlider CreateSlider()
    {
        // Products of this shop, ordered by ascending SortIndex; the result decides the row order
        // in the slider.
        List<ProductConfig> products = Databases.ProductDB.GetConfigs().FindAll((ProductConfig pc) => { return pc.ShopID == _shopID; });
        List<ProductConfig> sortedProducts = new List<ProductConfig>(products);
        sortedProducts.Sort((ProductConfig x, ProductConfig y) => { return x.SortIndex.CompareTo(y.SortIndex); });

        // The shop config's NumVisibleItems sets how many rows the slider shows at once.
        MetroSlider loSlider = MetroSlider.Create(Direction.vertical, Databases.ShopDB.GetConfig(_shopID).NumVisibleItems, true);

        // The gas shop puts the video offer first; the gold shop puts the like offer first and the
        // offerwall button after all products; other shops show products only.
        if(_shopID == "gas")
        {
            MetroWidget watchVideo = CreateWatchVideoWidget();
            if (watchVideo != null)
            {
                watchVideo.SetFixedSize(MenuSkin.FixedSliderItemHeight);
                loSlider.Add(watchVideo);
            }

            if(!AutoSingleton<IAPManager>.Instance.IsGasCapacityUpgradeAvailable())
            {
                // When no gas capacity upgrade is available, every product whose IAP is a
                // gasCapUpgrade is dropped; products without an IAP are kept by the null check.
                sortedProducts.RemoveAll((ProductConfig pc) => { return pc.IAP != null && pc.IAP.IAPType == IAPType.gasCapUpgrade; });
            }
        }
        else if(_shopID == "gold")
        {
            // The like row needs both this key-value switch (default true) and a non-null widget
            // from CreateFacebookLikeButton.
            if(Databases.KeyValueDB.Get<bool>(KeyValues.FACEBOOK_LIKE_SHOP_ENABLE, true))
            {
                _facebookLike = CreateFacebookLikeButton();
                if (_facebookLike != null)
                {
                    _facebookLike.SetFixedSize(MenuSkin.FixedSliderItemHeight);
                    loSlider.Add(_facebookLike);
                }              
            }
        }

        // The map is recreated on each slider build, so a rebuild after a purchase drops buttons
        // from the old slider; ProductIDs must be unique within a shop because Dictionary.Add
        // throws on a duplicate key.
        _productButtons = new Dictionary<string, MetroButton>();
        foreach (ProductConfig pc in sortedProducts)
        {
            MetroWidget product = CreateProductItem(pc);
            product.SetFixedSize(MenuSkin.FixedSliderItemHeight);
            loSlider.Add(product);
        }

        // The offerwall row is added only in the gold shop and only when the manager reports
        // support.
        if(_shopID == "gold" 
            && AutoSingleton<GameTapjoyManager>.Instance.IsTapjoySupported())
        {
            MetroWidget tapjoyButton = CreateTapjoyButton();
            if (tapjoyButton != null)
            {
                tapjoyButton.SetFixedSize(MenuSkin.FixedSliderItemHeight);
                loSlider.Add(tapjoyButton);
            }
        }



        return loSlider;
    }

    private MetroWidget CreateTapjoyButton()
    {
        MetroWidget layout = MetroLayout.Create(Direction.horizontal);
        layout.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9DisplayFrame));
        layout.SetPadding(0.2f);

        MetroIcon icon = MetroIcon.Create(ShopSpriteID.ICONSHOPGOLDFREE, 0.66f);
        icon.SetMass(2);
        layout.Add(icon);

        MetroLayout textColumn = MetroLayout.Create(Direction.vertical);
        textColumn.SetPadding(0.2f);
        textColumn.SetMass(5);
        layout.Add(textColumn);

        MetroLabel desc = MetroLabel.Create(StringLocalizationExtension.Localize("txt_shopTapjoyDesc").Wrap(24));
        desc.SetFont(MenuSkin.FontSmall);
        desc.SetMass(1.25f);
        textColumn.Add(desc);
        desc.SetAlignment(MetroAlign.Left);

        MetroButton button = MetroButton.Create(
                                 new MetroStyleMenuButton(MenuSkin.ColorButtonBlue, MenuSkin.FontDefault),
                                 StringLocalizationExtension.Localize("txt_shopGoldTapjoy").Wrap(8));
        button.SetMass(3);
        button.SetPadding(0.1f, 0.4f);
        layout.Add(button);

        // Clicking opens the offerwall ad placement; no reward handling happens on this page for
        // it.
        button.OnButtonClicked += () => { AutoSingleton<GameAdProvider>.Instance.ShowPlacement(PlacementId.OfferwallPlacement); };

        return layout;

    }

    /// <summary>
    /// Returns null once the like reward has been collected; otherwise returns a row whose contents
    /// depend on whether a reward is enabled and available.
    /// </summary>
    private MetroWidget CreateFacebookLikeButton()
    {
        MetroWidget facebookLike = null;
        if(!AutoSingleton<GameStateLocalManager>.Instance.State.Profile.IsFacebookLikeRewardCollected)
        {
            bool enabled = Databases.KeyValueDB.Get<bool>(KeyValues.FACEBOOK_LIKE_REWARD_ENABLED, true);
            // The reward ID comes from the key-value database with "iapGold1" as default; an empty
            // or null reward list falls through to the plain like row.
            string rewardID = Databases.KeyValueDB.Get<string>(KeyValues.FACEBOOK_LIKE_REWARD, "iapGold1");
            List<Reward> rewards = RewardFactory.Create(rewardID, false);

            if(enabled && rewards != null && rewards.Count > 0)
            {
                facebookLike = MetroLayout.Create(Direction.horizontal);
                facebookLike.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9DisplayFrame));
                facebookLike.SetPadding(0.2f);

                MetroIcon icon = MetroIcon.Create(ShopSpriteID.ICONSHOPLIKE, 0.66f);
                icon.SetMass(2);
                facebookLike.Add(icon);

                MetroLayout textColumn = MetroLayout.Create(Direction.vertical);
                textColumn.SetPadding(0.2f);
                textColumn.SetMass(5);
                facebookLike.Add(textColumn);

                MetroLayout rewardRow = MetroLayout.Create(Direction.horizontal);

                // One reward widget per reward is placed in a single horizontal row above the
                // description.
                foreach (Reward reward in rewards)
                {
                    WidgetReward rw = WidgetReward.Create(reward, 0.4f);
                    rw.SetAlignment(MetroAlign.Left);
                    rewardRow.Add(rw);
                }

                textColumn.Add(rewardRow);

                MetroLabel desc = MetroLabel.Create(StringLocalizationExtension.Localize("txt_shopFbLikeDesc").Wrap(28));
                desc.SetFont(MenuSkin.FontSmall);
                desc.SetMass(1.25f);
                textColumn.Add(desc);
                desc.SetAlignment(MetroAlign.Left);

                MetroButton button = MetroButton.Create(
                                         new MetroStyleMenuButton(MenuSkin.ColorButtonBlue, MenuSkin.FontDefault));
                button.SetMass(3);
                button.SetPadding(0.1f, 0.4f);
                facebookLike.Add(button);

                FacebookLikeReward fb = button.gameObject.AddComponent<FacebookLikeReward>();
                // On completion the row removes itself; the parent is read first so it can still
                // be reflowed after the row is removed and destroyed.
                fb.Setup(rewards, () =>
                {
                    MetroWidget parent = facebookLike.Parent;
                    facebookLike.Remove().Destroy();
                    parent.Reflow();
                });

                // The click only starts the like flow; reward handling and the row removal are
                // left to the FacebookLikeReward component set up above.
                button.OnButtonClicked += () => { fb.LikePRT(); };

                MetroLayout buttonText = MetroLayout.Create(Direction.horizontal);
                buttonText.SetPadding(0.1f);
                button.Add(buttonText);

                buttonText.Add(MetroIcon.Create(MenuSpriteID.ICONFACEBOOK, 0.75f));
                buttonText.Add(MetroLabel.Create("txt_shopGoldFacebookLike").SetMass(2));
            }
            else
            {
                facebookLike = MetroLayout.Create(Direction.horizontal);
                facebookLike.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9DisplayFrame));
                facebookLike.SetPadding(0.2f);

                MetroIcon icon = MetroIcon.Create(ShopSpriteID.ICONSHOPLIKE, 0.66f);
                icon.SetMass(2);
                facebookLike.Add(icon);

                MetroLayout textColumn = MetroLayout.Create(Direction.vertical);
                textColumn.SetPadding(0.2f);
                textColumn.SetMass(5);
                facebookLike.Add(textColumn);

                MetroLabel desc = MetroLabel.Create(StringLocalizationExtension.Localize("txt_otherFacebookLikeUs").Wrap(28));
                desc.SetFont(MenuSkin.FontSmall);
                desc.SetMass(1.25f);
                textColumn.Add(desc);
                desc.SetAlignment(MetroAlign.Left);

                MetroButton button = MetroButton.Create(
                    new MetroStyleMenuButton(MenuSkin.ColorButtonBlue, MenuSkin.FontDefault));
                button.SetMass(3);
                button.SetPadding(0.1f, 0.4f);
                facebookLike.Add(button);

                FacebookLikeReward fb = button.gameObject.AddComponent<FacebookLikeReward>();
                // This row has no rewards, so null is passed; the completion callback still
                // removes the row from the slider.
                fb.Setup(null, () =>
                {
                    MetroWidget parent = facebookLike.Parent;
                    facebookLike.Remove().Destroy();
                    parent.Reflow();
                });

                button.OnButtonClicked += () => { fb.LikePRT(); };

                MetroLayout buttonText = MetroLayout.Create(Direction.horizontal);
                buttonText.SetPadding(0.1f);
                button.Add(buttonText);

                buttonText.Add(MetroIcon.Create(MenuSpriteID.ICONFACEBOOK, 0.75f));
                buttonText.Add(MetroLabel.Create("txt_shopGoldFacebookLike").SetMass(2));
            }
        }

        return facebookLike;
    }

    /// <summary>
    /// Returns null when incentivized video is disabled or the configured reward list is null or
    /// empty, so the caller adds no video row.
    /// </summary>
    private MetroWidget CreateWatchVideoWidget()
    {
        if(!AutoSingleton<GameAdProvider>.Instance.IsIncentivizedVideoEnabled())
        {
            return null;
        }

        MetroWidget watchVideo = null;

        // The same key and default are read again in OnVideoWatched to redeem the reward, so both
        // places always use the same reward ID.
        string rewardID = Databases.KeyValueDB.Get<string>(KeyValues.WATCH_VIDEO_REWARD_SHOP, "shopGas1");
        List<Reward> rewards = RewardFactory.Create(rewardID, false);
        if (rewards != null && rewards.Count > 0)
        {
            watchVideo = MetroLayout.Create(Direction.horizontal);
            watchVideo.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9DisplayFrame));
            watchVideo.SetPadding(0.2f);

            MetroIcon icon = MetroIcon.Create(MenuSpriteID.ICONSHOPVIDEO, 0.66f);
            icon.SetMass(2);
            watchVideo.Add(icon);

            MetroLayout textColumn = MetroLayout.Create(Direction.vertical);
            textColumn.SetPadding(0.2f, 0.3f);
            textColumn.SetMass(5);
            watchVideo.Add(textColumn);

            MetroWidget title = MetroLabel.Create("txt_watchVideoTitle")
                                     .SetAlignment(MetroAlign.Left)
                                     .SetFont(MenuSkin.FontMedium);
            textColumn.Add(title);

            MetroWidget desc = MetroLabel.Create(StringLocalizationExtension.Localize("txt_watchVideoGasDesc").Wrap(26))
                                         .SetFont(MenuSkin.FontSmall)
                                         .SetAlignment(MetroAlign.Left);
            textColumn.Add(desc);

            MetroButton button = MetroButton.Create(
                                     new MetroStyleMenuButton(MenuSkin.ColorButtonBlue, MenuSkin.FontDefault));
            button.SetMass(3);
            button.SetPadding(0.1f, 0.4f);
            watchVideo.Add(button);

            button.OnButtonClicked += () =>
            {
                bool needsSpace = false;
                bool forGas = false;
                // Stops at the first loot reward that does not fit; e.g. if AmountMissing for the
                // item returns 3 and the reward gives 5, needsSpace becomes true and the video is
                // not started.
                for(int i = 0; i < rewards.Count && !needsSpace; ++i)
                {
                    Reward r = rewards[i];
                    if(r.ContainsLoot()) 
                    {
                        LootItemAmount loot = r.Loot;
                        needsSpace = LootInventoryHelper.AmountMissing(loot.LootItem) < loot.Amount;
                        // forGas is set from the reward that stopped the loop, choosing the
                        // gas-specific overflow message.
                        forGas = needsSpace && loot.LootItemId == LootItemFactory.LOOT_GAS;
                    }
                }

                if(!needsSpace)
                {
                    // start the video for the reward
                    AutoSingleton<GameAdProvider>.Instance.ShowPlacement(PlacementId.ShopPlacement);
                }
                else
                {
                    PopupMessage popup = MetroMenuPage.Create<PopupMessage>()
                        .Setup("txt_popupInventoryOverflowTitle",
                        forGas ? "txt_popupInventoryGasOverflowMsg" : "txt_popupInventoryOverflowMsg" );

                    AutoSingleton<MetroMenuStack>.Instance.Push(popup);
                }
            };

            MetroLayout buttonText = MetroLayout.Create(Direction.horizontal);
            buttonText.SetPadding(0.1f);
            button.Add(buttonText);

            buttonText.Add(MetroLabel.Create("txt_watchVideo").SetMass(2));
        }

        return watchVideo;
    }

    private MetroWidget CreateProductItem(ProductConfig pc)
    {
        MetroLayout layout = MetroLayout.Create(Direction.horizontal);
        layout.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9DisplayFrame));
        layout.SetPadding(0.2f);

        MetroIcon icon = MetroIcon.Create(pc.Icon, pc.IconScale);
        // If no icon can be created from the product config, a close icon at scale 3 is shown
        // instead.
        if(icon == null)
        {
            icon = MetroIcon.Create(MenuSpriteID.ICONCLOSE, 3.0f);
        }

        icon.SetMass(2);
        layout.Add(icon);

        MetroLayout textColumn = MetroLayout.Create(Direction.vertical);
        textColumn.SetPadding(0.2f, 0.3f);
        textColumn.SetMass(5);
        layout.Add(textColumn);

        // Without a configured title, the title becomes "x" plus the first reward's loot amount,
        // e.g. "x500"; if the first reward holds no loot, the row has no title.
        if (String.IsNullOrEmpty(pc.Title))
        {
            List<Reward> rewards = RewardFactory.Create(pc.RewardID, false);
            if (rewards != null && rewards.Count > 0 && rewards[0].ContainsLoot())
            {
                MetroWidget title = MetroLabel.Create("x" + rewards[0].Loot.Amount)
                                              .SetAlignment(MetroAlign.Left)
                                              .SetFont(MenuSkin.FontMedium);
                textColumn.Add(title);
            }
        }
        else
        {
            MetroWidget title = MetroLabel.Create(pc.Title)
                                          .SetAlignment(MetroAlign.Left)
                                          .SetFont(MenuSkin.FontMedium);
            textColumn.Add(title);
        }

        // The bonus line is used only when there is no description and the bonus is positive; in
        // every other case the description key is localized and wrapped at 26.
        if(String.IsNullOrEmpty(pc.Description) && pc.Bonus > 0)
        {
            string bonus = String.Format(StringLocalizationExtension.Localize("txt_menuShopBonus"), pc.Bonus);
            MetroWidget desc = MetroLabel.Create(bonus)
                                         .SetAlignment(MetroAlign.Left)
                                         .SetFont(MenuSkin.FontSmall);
            textColumn.Add(desc);
        }
        else
        {
            MetroWidget desc = MetroLabel.Create(StringLocalizationExtension.Localize(pc.Description).Wrap(26))
                                         .SetFont(MenuSkin.FontSmall)
                                         .SetAlignment(MetroAlign.Left);
            textColumn.Add(desc);
        }

        // Products with an IAP get a real-money button; all others get an in-game currency button.
        MetroButton buyButton = pc.IAP != null ? CreateIAPButton(pc) : CreateShopButton(pc);

        layout.Add(buyButton);

        return layout;
    }

    private MetroButton CreateIAPButton(ProductConfig pc)
    {
        // Each button is registered in _productButtons under its ProductID so the tutorial can
        // find or disable it.
        MetroButton button = MetroButton.Create(
            new MetroStyleMenuButton(MenuSkin.ColorButtonGreen, MenuSkin.FontDefault));
        button.SetMass(3);
        button.SetPadding(0.1f, 0.4f);

        button.OnButtonClicked += () =>
        {
            // The ID is stored before Buy so the success event can be matched to this page; a
            // later click on another product overwrites it.
            _iapId = pc.IAP.IAPID;
            AutoSingleton<IAPManager>.Instance.Buy(pc.IAP);
        };

        _productButtons.Add(pc.ProductID, button);

        // Falls back to the config's DefaultPrice when the manager returns a null or empty price
        // string.
        string purchasePrice = AutoSingleton<IAPManager>.Instance.GetPurchasePriceString(pc.IAP);
        if(String.IsNullOrEmpty(purchasePrice))
        {
            purchasePrice = pc.IAP.DefaultPrice;
        }

        button.Add(MetroLabel.Create(purchasePrice).SetFont(MenuSkin.FontMedium));
        return button;
    }

    private MetroButton CreateShopButton(ProductConfig pc)
    {

        MetroButton button = MetroButton.Create(
            new MetroStyleMenuButton(MenuSkin.ColorButtonGreen, MenuSkin.FontDefault));
        button.SetMass(3);
        button.SetPadding(0.2f, 0.5f);

        button.OnButtonClicked += () => { BuyShopItem(pc); };

        _productButtons.Add(pc.ProductID, button);

        // Only the first entry of the product's Price list is shown and charged.
        button.Add(MetroWidgetInventory.Create(pc.Price[0], 0.5f, Direction.horizontal, true, false));

        return button;
    }

    void BuyShopItem(ProductConfig pc)
    {
        // Only Price[0] is shown in the confirmation popup, matching the shop button.
        LootItemAmount price = pc.Price[0];

        // Callback given to the confirmation popup; it checks inventory space before running the
        // purchase.
        Action onSuccess = () =>
        {
            List<Reward> rewards = RewardFactory.Create(pc.RewardID, false);
            bool needsSpace = false;
            bool forGas = false;
            for(int i = 0; i < rewards.Count && !needsSpace; ++i)
            {
                Reward r = rewards[i];
                if(r.ContainsLoot()) 
                {
                    LootItemAmount loot = r.Loot;
                    // For fixed loot the purchase is blocked when AmountMissing is smaller than
                    // the amount given, e.g. 2 missing against 10 given.
                    needsSpace = LootInventoryHelper.AmountMissing(loot.LootItem) < loot.Amount;
                    forGas = needsSpace && loot.LootItemId == LootItemFactory.LOOT_GAS;
                }
                else if(r.ContainsVariableLoot()) 
                {
                    VariableLootItem loot = r.VariableLoot;
                    // For variable loot any positive AmountMissing is enough, so the purchase is
                    // blocked only when it is zero or below.
                    needsSpace = LootInventoryHelper.AmountMissing(loot.LootItem) <= 0;
                    forGas = needsSpace && loot.LootItemId == LootItemFactory.LOOT_GAS;
                }
            }

            if(!needsSpace)
            {
                // The one-argument ShowRewards overload receives the granted rewards and shows
                // them as a purchase, not a gift.
                GameOpExecutor.ShopPurchase(pc, ShowRewards);
            }
            else
            {
                PopupMessage popup = MetroMenuPage.Create<PopupMessage>()
                    .Setup("txt_popupInventoryOverflowTitle",
                    forGas ? "txt_popupInventoryGasOverflowMsg" : "txt_popupInventoryOverflowMsg" );

                AutoSingleton<MetroMenuStack>.Instance.Push(popup);
            }
        };

        // The confirmation text formats the localized, upper-cased popup caption of the product
        // into the buy-with-gold message.
        string costString = String.Format(StringLocalizationExtension.Localize("txt_popupConfirmationBuyWithGold"),
            StringLocalizationExtension.Localize(pc.PopupCaption).ToUpper());

        // show confirmation popup
        PopupLootChangeConfirmation popup = MetroMenuPage.Create<PopupLootChangeConfirmation>()
            .Setup(pc.Icon, pc.IconScale * 2, costString, price, onSuccess, true);
        popup.SetButtonYesLabel("txt_buy");

        AutoSingleton<MetroMenuStack>.Instance.Push(popup);
    }

    private void ShowRewards(List<Reward> rewards)
    {
        // Purchases from either path show rewards as non-gifts; only the video reward path passes
        // true.
        ShowRewards(rewards, false);
    }

    private void ShowRewards(List<Reward> rewards, bool gift)
    {
        // Every popup opened below gets this handler, so closing it pops the popup, removes the
        // tutorial panel and runs _onSuccess in that order.
        Action onClosed = () =>
        {
            AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
            RemoveTutorial();

            if(_onSuccess != null)
            {
                _onSuccess();
            }
        };

        // A single reward gets a popup chosen by its kind; a null single reward or an unsupported
        // kind shows nothing, so onClosed never runs.
        if (rewards.Count == 1)
        {
            Reward reward = rewards[0];
            if (reward != null)
            {
                if (reward.ContainsLoot())
                {
                    // The gift flag only switches the message key; the amount and localized item
                    // label fill it, e.g. 100 and the gas label.
                    string msg = String.Format(gift ?
                                               StringLocalizationExtension.Localize("txt_popupRewardGiftLootMsg") :
                                               StringLocalizationExtension.Localize("txt_popupRewardLootMsg"),
                                               reward.Loot.Amount,
                                               StringLocalizationExtension.Localize(reward.Loot.LootItem.Label));

                    PopupReward popup = MetroMenuPage.Create<PopupReward>()
                                                     .Setup("txt_popupRewardLootTitle", msg, rewards, onClosed);
                    popup.AddStatusBar();
                    AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
                }
                else if (reward.ContainsVariableLoot())
                {
                    VariableLootItem.LootParam param = reward.VariableLoot.Param;

                    // Refill rewards use refill title and message keys; any other param uses the
                    // upgrade keys.
                    string titleKey = param == VariableLootItem.LootParam.refill ?
                                                      "txt_popupRewardVariableLootRefillTitle" :
                                                      "txt_popupRewardVariableLootUpgradeTitle";

                    string msgKey = param == VariableLootItem.LootParam.refill ?
                                                          "txt_popupRewardVariableLootRefillMsg" :
                                                          "txt_popupRewardVariableLootUpdradeMsg";
                    // A gas refill gets an interstitial popup with a full-tank icon instead of the
                    // reward list popup.
                    if(param == VariableLootItem.LootParam.refill && reward.VariableLoot.LootItemId == LootItemFactory.LOOT_GAS)
                    {
                        PopupInterstitial popup = MetroMenuPage.Create<PopupInterstitial>()
                                  .Setup(titleKey,
                                      String.Format(StringLocalizationExtension.Localize(msgKey),
                                              StringLocalizationExtension.Localize(reward.VariableLoot.LootItem.Label)),
                                  "txt_gasRefilled", 
                                  "iconFullRefillGasTank", 0.5f,
                                  "txt_continue", onClosed);
                        AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
                    }
                    else
                    {
                        PopupReward popup = MetroMenuPage.Create<PopupReward>()
                              .Setup(titleKey,
                                  String.Format(StringLocalizationExtension.Localize(msgKey),
                                      StringLocalizationExtension.Localize(reward.VariableLoot.LootItem.Label)),
                                  rewards, onClosed);
                        popup.AddStatusBar();
                        AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
                    }
                }
                else if(reward.ContainsCar())
                {
                    PopupReward popup = MetroMenuPage.Create<PopupReward>()
                                                     .Setup("txt_popupRewardCarTitle", "txt_popupRewardCarMsg",
                                                             rewards, onClosed);
                    popup.AddStatusBar();
                    AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
                    
                }
                else
                {
                    UnityEngine.Debug.LogWarning("PurchaseIAP : Unsupported IAP");
                }
            }
        }
        else if(rewards.Find((Reward r) => { return r.VariableLoot != null && r.VariableLoot.LootItemId == LootItemFactory.LOOT_GAS && r.VariableLoot.Param == VariableLootItem.LootParam.max; }) != null)
        {
            PopupInterstitial popup = MetroMenuPage.Create<PopupInterstitial>()
                .Setup("txt_popupRewardLootTitle", "txt_popupRewardMultiplePurchaseMsg",
                "txt_gasRefilled",
                "iconShopGasExtra", 2.0f,
                "txt_continue", onClosed);
            AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
        }
        else
        {
            PopupReward popup = MetroMenuPage.Create<PopupReward>()
                .Setup("txt_popupRewardMultiplePurchaseTitle", "txt_popupRewardMultiplePurchaseMsg", rewards, onClosed);
            popup.AddStatusBar();
            AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
        }
    }

    void OnEnable()
    {
        // Handlers are attached only while the component is enabled and detached in OnDisable, so
        // a disabled page gets no ad or purchase events.
        AdEvents.SendAdRewardEvent += OnVideoWatched;
        SystemEvents.OnPurchaseSuccessfulEvent += OnPurchaseSuccessful;
    }

    void OnDisable()
    {
        AdEvents.SendAdRewardEvent -= OnVideoWatched;
        SystemEvents.OnPurchaseSuccessfulEvent -= OnPurchaseSuccessful;
    }

    void OnVideoWatched(PlacementId placementId)
    {
        // Only the shop placement started by the video row is handled here; events from other
        // placements are ignored.
        if(placementId == PlacementId.ShopPlacement)
        {
            string rewardID = Databases.KeyValueDB.Get<string>(KeyValues.WATCH_VIDEO_REWARD_SHOP, "shopGas1");
            List<Reward> rewards = RewardFactory.Create(rewardID, false);
            if (rewards != null && rewards.Count > 0)
            {
                // Rewards are rebuilt from the same key as the video row, redeemed into the local
                // profile, reported, and then shown as a gift.
                RewardHelper.Redeem(rewards,
                    AutoSingleton<GameStateLocalManager>.Instance.State.Profile);

                GameEvents.OnVideoRewardRedeemed("menuShop", rewards);
                ShowRewards(rewards, true);
            }
        }
    }

    void OnPurchaseSuccessful(GameIAP iap, List<Reward> rewards)
    {
        if(iap == null)
        {
            UnityEngine.Debug.LogWarning("IAP is null");
            return;
        }

        // Purchases not started from this page leave _iapId unmatched and are ignored, as is any
        // event when no purchase is pending.
        if(_iapId != iap.IAPID)
        {
            return;
        }

        // After a gas capacity upgrade the slider is rebuilt so CreateSlider can drop the upgrade
        // product when it is no longer available; the field is updated before Reflow so later
        // rebuilds replace the new slider.
        if(iap.IAPType == IAPType.gasCapUpgrade)
        {
            MetroSlider newSlider = CreateSlider();
            _slider.Replace(newSlider).Destroy();
            _slider = newSlider;
            Reflow();
        }

        // Cleared before showing rewards so a repeated event for the same purchase is ignored.
        _iapId = null;

        ShowRewards(rewards);
    }

    void RemoveTutorial()
    {
        // Safe to call more than once; the field is cleared after the panel is removed and
        // destroyed.
        if(_widgetTutorial != null)
        {
            _widgetTutorial.Remove().Destroy();
            _widgetTutorial = null;
        }
    }

    void ShowBuyTutorial(bool shown)
    {
        if (shown)
        {
            // The target product ID comes from the key-value database, defaulting to an empty
            // string, which matches no button.
            string buyProductID = Databases.KeyValueDB.Get<string>(KeyValues.SHOP_TUTORIAL_TARGET_ID, String.Empty);
            if (_productButtons.ContainsKey(buyProductID))
            {
                foreach (string productID in _productButtons.Keys)
                {
                    if (productID == buyProductID)
                    {
                        _widgetTutorial = WidgetTutorialPanel.Create();
                        // The tutorial panel is added and the container reflowed before the target
                        // row is moved into it.
                        MenuContainer.Instance.Add(_widgetTutorial);
                        MenuContainer.Instance.Reflow();

                        MetroButton button = _productButtons[productID];
                        // The button's parent row is moved out of the slider into the tutorial
                        // panel.
                        _widgetTutorial.Add(button.Parent.Remove());

                        UnityEngine.Bounds bounds = RendererBounds.ComputeBounds(button.transform);


                        // The arrow offset is built from the button bounds, e.g. extents.x 1,
                        // size.y 0.8 and extents.y 0.4 give (0.5, -1.2, -1).
                        TutorialArrow arrow = TutorialArrow.Create(button.transform,
                            new UnityEngine.Vector3(bounds.extents.x / 2, -bounds.size.y - bounds.extents.y, -1));
                        arrow.SetLayer(12);
                    }
                    else
                    {
                        // Do not allow the other selections
                        MetroButton button = _productButtons[productID];
                        // Every other product button is disabled so only the target can be bought
                        // during the tutorial.
                        button.SetActive(false);
                    }
                }
            }
            else
            {
                // When the target ID has no button, an arrow is placed on the button of the first
                // key in the map, without moving or disabling any rows.
                List<string> productIDs = new List<string>(_productButtons.Keys);

                UnityEngine.Transform autosButton = _productButtons[productIDs[0]].transform;

                UnityEngine.Bounds bounds = RendererBounds.ComputeBounds(autosButton);

                TutorialArrow.Create(autosButton, new UnityEngine.Vector3(bounds.extents.x / 2, -bounds.size.y - bounds.extents.y, -1));
            }
        }

    }

    public override string GetAnalyticsDescription()
    {
        // The description is "MenuShop" followed by the shop ID passed through
        // StringUtil.UppercaseFirst, so it differs per shop.
        return "MenuShop" + StringUtil.UppercaseFirst(_shopID);
    }
}
