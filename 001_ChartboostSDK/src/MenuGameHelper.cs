/*
 * Gates entry into game-mode events behind a chain of checks and popups, and moves to the next
 * step only when the current check passes. TryGameRegister checks the join price and then
 * registers through GameStateSyncOpExecutor. The public TryGameStart checks whether the event can
 * still be played and whether the car inventory is overstocked. The private TryGameStart then
 * checks the play price and whether the car is broken before it calls the success callback, which
 * by default is PlayGame. A failed check pushes a popup whose callbacks can re-enter the same
 * method, so the flow resumes after the player buys or repairs; the class holds no state.
 */
using UnityEngine;

public class MenuGameHelper
{
    public static void TryGameRegister(GameModeEvent gme, GameModeConfig gmc,
                                            System.Action onSuccess = null,
                                            System.Action onError = null)
    {
        // canAfford starts true and is ANDed with every price without breaking early, so all
        // entries must be affordable and an empty JoinPrice list counts as affordable. Example:
        // prices [A affordable, B not] give true & true & false = false.
        bool canAfford = true;
        foreach (LootItemAmount joinPrice in gmc.Requirements.JoinPrice)
        {
            bool isLootAvailable = AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.CanAfford(joinPrice);
            canAfford &= isLootAvailable;
        }

        if (canAfford)
        {
            GameStateSyncOpExecutor.RegisterToGameModeEvent(gme, gmc, onSuccess, onError);
        }
        else
        {
            // The continuation is empty, so after the shop flow TryGameRegister is not re-entered
            // and registration does not happen from this call.
            MenuShopHelper.HandleCantAfford(gmc.Requirements.JoinPrice, () => { });
        }
    }

    public static void TryGameStart(CarProfile car, GameModeEvent gme, GameModeConfig gmc, System.Action onSuccess = null)
    {
        // An active event or an unlisted mode may start; only a listed mode whose event is no
        // longer active gets the event-over popup below.
        if (gme.IsActive || !gmc.Requirements.Listed)
        {
            if (AutoSingleton<CarManager>.Instance.IsCarInventoryOverstocked())
            {
                // After capacity is bought, the whole public method runs again, so the overstock
                // check is repeated against the new capacity before going on.
                TryIncreaseCapacity(() =>
                {
                    TryGameStart(car, gme, gmc, onSuccess);
                });
            }
            else
            {
                // A caller-supplied onSuccess replaces PlayGame, so that caller must start the
                // game itself; MenuGarage shows a random-car popup first and calls PlayGame when
                // its animation ends.
                if (onSuccess != null)
                {
                    TryGameStart(car, gmc, onSuccess);
                }
                else
                {
                    TryGameStart(car, gmc, () =>
                    {
                        PlayGame(car, gme, gmc);
                    });
                }
            }
        }
        else
        {
            MetroPopupAlert popup = MetroMenuPage.Create<MetroPopupAlert>().Setup(
                                    "txt_popupEventOverTitle",
                                    "txt_popupEventOverMsg",
                                    "txt_ok",
                                    false,
                                    true);
            popup.OnActionButton1Clicked += () =>
            {
                // Reloads the menu and, once loaded, switches to the events tab so the player can
                // choose another event.
                AutoSingleton<LoadingManager>.Instance.Load(new LoadConfigMenu(() =>
                {
                    MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.events);
                }));
            };
            AutoSingleton<MetroMenuStack>.Instance.Push(popup);
        }
    }

    public static void PlayGame(CarProfile car, GameModeEvent gme, GameModeConfig gmc)
    {
        GameModeDatabase gmdb = Databases.GameModeDB;
        // Score data comes from the game mode database for this config; the car is set after
        // construction and is then read from gameSetup by the play operation.
        GameSetup gameSetup = new GameSetup(
            gme,
            gmc.GameConditions,
            gmdb.GetScoreDatas(gmc),
            gmc.Visuals.LeaderboardType);
        gameSetup.Car = car;

        GameOpExecutor.PlayEvent(gameSetup.GameModeEvent, gameSetup);
    }

    public static void IncreaseCapacity(System.Action onSuccess)
    {
        // The slot price is read once, so the price shown in the confirmation is the same loot
        // charged in buyConfirmed.
        LootItemAmount loot = AutoSingleton<CarManager>.Instance.GetNewSlotsPrice();

        System.Action buyConfirmed = () =>
        {
            GameOpExecutor.IncreaseCapacity(loot);
            // onSuccess is handed to the success popup rather than called directly, so it runs
            // through that popup, after the purchase op has been issued.
            PopupMessage popupMessage = MetroMenuPage.Create<PopupMessage>().Setup(
                "txt_popupCapacityIncreasedTitle",
                string.Format(StringLocalizationExtension.Localize("txt_popupCapacityIncreasedMsg"), AutoSingleton<CarManager>.Instance.GetCarInventoryCapacity()),
                string.Empty,
                onSuccess);
            AutoSingleton<MetroMenuStack>.Instance.Push(popupMessage, MetroAnimation.popup);
        };

        PopupLootChangeConfirmation popupConfirm = MetroMenuPage.Create<PopupLootChangeConfirmation>().Setup(
            string.Format(StringLocalizationExtension.Localize("txt_popupConfirmationBuyInventorySlots"), AutoSingleton<CarManager>.Instance.GetIncreaseAmount()),
            loot,
            buyConfirmed, true);

        popupConfirm.SetButtonYesLabel("txt_buy");

        AutoSingleton<MetroMenuStack>.Instance.Push(popupConfirm, MetroAnimation.popup);
    }

    private static void TryIncreaseCapacity(System.Action onSuccess)
    {
        // When capacity cannot grow, only an information popup appears and onSuccess is never
        // called, so the start attempt ends there.
        if (AutoSingleton<CarManager>.Instance.CanIncreaseCapacity())
        {
            string title = "txt_popupInventoryFullTitle";
            string message = "txt_popupInventoryFullMsg";
            MetroButton btnGarage = MetroButton.Create(
                new MetroStyleMenuButton(MenuSkin.ColorButtonYellow, MenuSkin.FontMedium),
                StringWrappingExtension.Wrap(StringLocalizationExtension.Localize("txt_popupInventoryFullBtnGarage"), 10));
            MetroButton btnBuy = MetroButton.Create(
                new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontMedium),
                (StringWrappingExtension.Wrap(StringLocalizationExtension.Localize("txt_popupInventoryFullBtnBuy"), 10)));
            MetroPopupAlert popup = MetroMenuPage.Create<MetroPopupAlert>().Setup(title, message, btnGarage, btnBuy, true);

            // The garage choice never calls onSuccess; the player leaves this flow to sell cars,
            // either by switching tabs in an existing menu or by loading the menu.
            popup.OnActionButton1Clicked += () =>
            {
                GameEvents.OnSellCarOnFullGarage();
                if (MenuContainer.IsInstantiated())
                {
                    AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                    MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.garage);
                }
                else
                {
                    AutoSingleton<LoadingManager>.Instance.Load(new LoadConfigMenu());
                }
            };

            // The alert is popped before the purchase confirmation is pushed, so the two popups
            // don't stack.
            popup.OnActionButton2Clicked += () =>
            {
                AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                IncreaseCapacity(onSuccess);
            };

            AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
        }
        else
        {
            PopupMessage popupMessage = MetroMenuPage.Create<PopupMessage>().Setup("txt_popupInventoryFullTitle", "txt_popupInventoryFullMsg2");
            AutoSingleton<MetroMenuStack>.Instance.Push(popupMessage, MetroAnimation.popup);
        }
    }

    private static void TryGameStart(CarProfile car, GameModeConfig gmc, System.Action onSuccess)
    {
        bool canAfford = true;
        foreach (LootItemAmount playPrice in gmc.Requirements.PlayPrice)
        {
            // Same all-entries rule as the join price: every PlayPrice entry must be affordable,
            // and an empty list passes.
            bool isLootAvailable = AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.CanAfford(playPrice);
            canAfford &= isLootAvailable;
        }

        if (canAfford)
        {
            if (AutoSingleton<CarManager>.Instance.IsCarBroken(car))
            {
                System.Action repairConfirmed = () =>
                {
                    // The repair price is read again when the player confirms, and the popup gets
                    // a lambda, so the shown and charged prices are computed at their time of use.
                    LootItemAmount loot = AutoSingleton<CarManager>.Instance.GetRepairPrice(car);
                    GameOpExecutor.RepairCar(loot, car);
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                };
                string message = string.Format(StringLocalizationExtension.Localize("txt_popupConfirmationRepair"), StringLocalizationExtension.Localize(car.GetDisplayName()));
                PopupLootChangeConfirmation popup = MetroMenuPage.Create<PopupLootChangeConfirmation>().Setup(
                    message,
                    () => (AutoSingleton<CarManager>.Instance.GetRepairPrice(car)),
                    repairConfirmed, null, true);
                popup.SetButtonYesLabel("txt_repair");

                AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
            }
            else if (onSuccess != null)
            {
                onSuccess();
            }
        }
        else
        {
            // Unlike TryGameRegister, the continuation re-enters this overload, so after a
            // purchase the prices are rechecked and the repair step still runs.
            MenuShopHelper.HandleCantAfford(gmc.Requirements.PlayPrice, () =>
            {
                TryGameStart(car, gmc, onSuccess);
            });
        }
    }
}
