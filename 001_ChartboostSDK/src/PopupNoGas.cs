/*
 * Offers an out-of-energy player two ways to refill: watching a rewarded video or buying the
 * energy refill product. Video rewards arrive through an ad event the popup listens to only while
 * enabled; the handler closes the popup, redeems the configured gas reward and runs the success
 * callback. The refill path checks affordability first, then either pushes a confirmation directly
 * or closes this popup and goes through the shop's can't-afford flow with the same confirmation as
 * follow-up. A confirmed purchase runs the shop operation and, when rewards come back, shows a
 * refill notice before calling the success callback.
 */
using System;
using System.Collections.Generic;

public class PopupNoGas : PopupBase {
    // Const
    // -----------------------------
    private const string gasRewardId = "shopGas1";
    /// <summary>
    /// Product database key for the energy refill offer.
    /// </summary>
    private const string energyProductId = "energyRefill";

    // Property
    // -----------------------------
    private Action _onSuccess;

    public PopupNoGas() {

    }

    public PopupNoGas Setup(Action onSuccess) {
        // Stored first because both the video path and the purchase path end by calling it.
        _onSuccess = onSuccess;

        Setup(0.5f, 3);

        MetroLabel label = MetroLabel.Create(MetroStyle.Title, "txt_popupNotEnoughEnergyTitle");
        label.SetFixedSize(TITLE_FIXED_HEIGHT);
        _content.Add(label);

        string innerMessage = StringWrappingExtension.Wrap(StringLocalizationExtension.Localize("txt_popupNotEnoughEnergyMsg"), 36);
        label = MetroLabel.Create(new MetroStyleParagraph(UnityEngine.Color.white), innerMessage);
        label.SetMass(5);
        _content.Add(label);

        MetroLayout layout = MetroLayout.Create(Direction.horizontal);
        layout.SetFixedSize(BTN_FIXED_HEIGHT);
        _content.Add(layout);

        MetroButton buttonVideo = MetroButton.Create(
            new MetroStyleMenuButton(MenuSkin.ColorButtonBlue, MenuSkin.FontBig),
            "txt_watchVideo"
        );
        buttonVideo.OnButtonClicked += () => {
            // Only requests the ad; the reward is handled in OnVideoWatched when the ad event
            // fires.
            AutoSingleton<GameAdProvider>.Instance.ShowPlacement(PlacementId.NoGasPlacement);
        };
        layout.Add(buttonVideo);

        ProductConfig product = Databases.ProductDB.GetConfig(energyProductId);
        // The refill button only appears when the product database has a priced product for this
        // ID, since its click handler buys it at Price[0].
        if (!string.IsNullOrEmpty(product.ProductID) && product.Price != null && product.Price.Count > 0) {
            MetroButton buttonEnergyRefill = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonGreen, MenuSkin.FontBig));
            MetroLayout layoutButton = MetroLayout.Create(Direction.vertical);
            buttonEnergyRefill.Add(layoutButton);
            layoutButton.Add(MetroLabel.Create(product.Title));
            // The price widget shows the first price, the one the click handler buys at.
            layoutButton.Add(MetroWidgetPrice.Create(product.Price[0], 0.75f, 1, Direction.horizontal));
            buttonEnergyRefill.OnButtonClicked += () => {
                Action followUp = () => {
                    Action purchaseAction = () => {
                        // On the can't-afford path this popup was already popped, so it is popped
                        // here only if it is still the top page.
                        if (AutoSingleton<MetroMenuStack>.Instance.Peek() == this) {
                            AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                        }

                        Action<List<Reward>> onRewards = (rewards) => {
                            if (rewards != null && rewards.Count > 0) {
                                Action continueAction = () => {
                                    AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                                    if (_onSuccess != null) {
                                        _onSuccess();
                                    }
                                };
                                // Only the first reward's loot label is named in the refill
                                // message.
                                var reward = rewards[0];
                                PopupInterstitial next = MetroMenuPage.Create<PopupInterstitial>().Setup("txt_popupRewardVariableLootRefillTitle", string.Format(StringLocalizationExtension.Localize("txt_popupRewardVariableLootRefillMsg"), StringLocalizationExtension.Localize(reward.VariableLoot.LootItem.Label)), 
                                                                                                         "txt_gasRefilled", "iconFullRefillGasTank", .5f, "txt_continue", continueAction);
                                AutoSingleton<MetroMenuStack>.Instance.Push(next, MetroAnimation.popup);
                            }
                            else {
                                // With no rewards the success callback runs at once, without the
                                // notice.
                                if (_onSuccess != null) {
                                    _onSuccess();
                                }
                            }
                        };
                        GameOpExecutor.ShopPurchase(product, onRewards);
                    };

                    // Passing expense as false means the confirmation does not check affordability
                    // again; that check happens before it opens.
                    PopupLootChangeConfirmation popupConfirmation = MetroMenuPage.Create<PopupLootChangeConfirmation>().Setup("txt_popupConfirmationRefillGas", product.Price[0], purchaseAction, false);
                    AutoSingleton<MetroMenuStack>.Instance.Push(popupConfirmation, MetroAnimation.popup);
                };

                if (AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.CanAfford(product.Price[0])) {
                    followUp();
                }
                else {
                    // Closes this popup before handing the shop helper the price and followUp,
                    // which opens the confirmation.
                    AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                    MenuShopHelper.HandleCantAfford(product.Price[0], followUp);
                }
            };
            layout.Add(buttonEnergyRefill);
        }

        AddStatusBar();
        AddPopupCloseButton(null);

        return this;
    }
    /// <summary>
    /// Subscribing in OnEnable and unsubscribing in OnDisable means only an enabled popup reacts to
    /// ad rewards.
    /// </summary>
    private void OnEnable() {
        AdEvents.SendAdRewardEvent += OnVideoWatched;
    }

    private void OnDisable() {
        AdEvents.SendAdRewardEvent -= OnVideoWatched;
    }

    void OnVideoWatched(PlacementId placementId) {
        // Rewards for other placements are ignored.
        if (placementId == PlacementId.NoGasPlacement) {
            AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);

            //Give reward
            string rewardId = Databases.KeyValueDB.Get<string>(KeyValues.WATCH_VIDEO_REWARD_SHOP, gasRewardId);
            List<Reward> rewards = RewardFactory.Create(rewardId, false);
            // A null or empty reward list redeems nothing, but the success callback still runs.
            if (rewards != null && rewards.Count > 0){
                RewardHelper.Redeem(rewards , AutoSingleton < GameStateLocalManager >.Instance.State.Profile); 
                GameEvents.OnVideoRewardRedeemed("popupNoGas", rewards); // Telemetry 
            }

			if( _onSuccess != null )
			{
				_onSuccess();
			}
        }
    }
}
