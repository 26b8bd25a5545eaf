/*
 * Builds a garage screen where the player picks cars from their inventory to fuse into one target
 * car, and shows the resulting XP, level and price before fusing. Clicking a car in the inventory
 * panel toggles it in the selected list. Each toggle runs RefreshLayout, which redraws the
 * selected panel, recomputes XP and cost, and redraws the bonus overlays. Fusing copies the car,
 * detaches the inventory panel, builds the car info screen and runs the fuse operation. When the
 * car reports a change with context "fuseCar", the screen switches to that prepared car info menu
 * and plays the fusion popup.
 */
using System.Collections.Generic;
using HydraFramework.Components;
using UnityEngine;

public class MenuCarFuse : MenuContent
{
    private const float CLOSE_BUTTON_OFFSET_X = -0.2f;
    private const float CLOSE_BUTTON_OFFSET_Y = -1.6f;

    /// <summary>
    /// Inventory widget handed in by the caller; it is reused here and handed back to MenuCarInfo
    /// on back or when fusing.
    /// </summary>
    private WidgetCarInventory _boxPanel;
    private WidgetCarInventory _selectedPanel;
    private MetroWidget _fusePanel;
    private WidgetIconButton _fuseBtn;
    private MetroLabel _xpLabel;
    private MetroLabel _previewLevelLabel;
    private MetroWidget _costWidget;

    private CarProfile _car;
    /// <summary>
    /// Cars chosen for fusion, shown by _selectedPanel and summed over for XP, price and bonus
    /// calculations.
    /// </summary>
    private List<CarProfile> _selected;
    /// <summary>
    /// Price of the current selection, rebuilt by UpdateCost on each refresh and checked for
    /// affordability when fusing.
    /// </summary>
    private LootItemAmount _price;

    /// <summary>
    /// Copy of the car taken just before fusing, passed to the animation as its before-state.
    /// </summary>
    private CarProfile _carPreFusion;
    private MenuCarInfo _menuCarInfo;

    /// <summary>
    /// Inventory cars whose body transmits color; selecting one disables all the others.
    /// </summary>
    private List<CarProfile> _paintBuckets;
    /// <summary>
    /// Inventory cars that transmit add-ons; selecting one disables other toolboxes holding an
    /// add-on in the same category.
    /// </summary>
    private List<CarProfile> _toolboxes;

    public static MenuCarFuse Create(CarProfile car, WidgetCarInventory inv)
    {
        GameObject go = new GameObject("MenuCarFuse");
        return go.AddComponent<MenuCarFuse>().Setup(car, inv);
    }

    private MenuCarFuse Setup(CarProfile car, WidgetCarInventory inv)
    {
        _car = car;
        _selected = new List<CarProfile>();
        // The listener is removed again in Cleanup.
        _car.AddChangeListener(OnCarChanged);
        MetroLayout page = MetroLayout.Create(Direction.vertical);
        Add(page);

        // Inventory Widget
        _boxPanel = CreateBoxPanel(inv);
        _boxPanel.SetMass(3.5f);
        _boxPanel.AddXPBonusBadges(_car);
        page.Add(_boxPanel);

        // Spacer
        page.Add(MetroSpacer.Create(0.1f));

        // Selected Widget
        _selectedPanel = CreateSelectedPanel();
        page.Add(_selectedPanel);

        // Spacer
        page.Add(MetroSpacer.Create(0.1f));

        // The preview panel must be built before the fuse panel, because CreateFusePanel calls
        // UpdatePreviewAndCost, which writes to _xpLabel and _previewLevelLabel.
        MetroLayout actionsGroup = MetroLayout.Create(Direction.horizontal);
        page.Add(actionsGroup);

        // XP/Level Preview Widget
        actionsGroup.Add(CreatePreviewPanel());

        // Fuse Widget
        _fusePanel = CreateFusePanel();
        actionsGroup.Add(_fusePanel);

        page.Add(MetroSpacer.Create(0.1f));

        return this;
    }

    /// <summary>
    /// Detaches the shared inventory widget and deactivates its object whenever this menu is
    /// disabled.
    /// </summary>
    private void OnDisable()
    {
        _boxPanel.Remove();
        if (_boxPanel.gameObject != null)
        {
            _boxPanel.gameObject.SetActive(false);
        }
    }

    protected override void Cleanup()
    {
        if (_car != null)
        {
            _car.RemoveChangeListener(OnCarChanged);
        }

        base.Cleanup();
    }

    public override MetroWidget Navigation()
    {
        return TitleWithBackButton("txt_navigationCarFuse");
    }

    public override void OnBackButton()
    {
        // Rebuilds the car info screen around the same inventory widget, in the garage tab.
        MenuContainer.Instance.AddContent(MenuCarInfo.Create(_car, _boxPanel, true), WidgetTabsBar.Tabs.garage);
    }

    private void OnCarChanged(CarProfile car, object context)
    {
        // Only a string context is acted on; a null or non-string context is ignored.
        string function = context as string;

        if(function != null)
        {
            if(function == "fuseCar")
            {
                // _menuCarInfo is set by the fuse action before the fuse operation runs.
                MenuContainer.Instance.AddContent(_menuCarInfo, WidgetTabsBar.Tabs.garage);

                //Launch the fusion animation
                CreateFuseAnimation(_carPreFusion, _car);

                //force the new rendering of the car thumbnail
                AutoSingleton<CarThumbnailManager>.Instance.CreateCarThumbnail(car, true);

                // Re-enables buttons that paint bucket or toolbox selection may have disabled.
                _boxPanel.EnableCarButtons();
            }
        }
    }

    private WidgetCarInventory CreateBoxPanel(WidgetCarInventory inv)
    {
        // Clicking an inventory car toggles it: a selected car is removed, and any other is added,
        // subject to the team limit in SelectCar.
        System.Action<CarProfile> action = (car) =>
        {
            if (_selected.Contains(car))
            {
                UnselectCar(car);
            }
            else
            {
                SelectCar(car);
            }
        };

        CarManager carManager = AutoSingleton<CarManager>.Instance;
        // Works on a copy, so removing entries leaves the manager's list untouched; the target car
        // is removed so it cannot be picked as fuel for itself.
        List<CarProfile> inventory = new List<CarProfile>(carManager.GetCarInventory());
        inventory.Remove(_car);

        // For a max-level target, every car whose body category is not garage is dropped from the
        // offer.
        if(_car.IsMaxLevel())
        {
            inventory.RemoveAll(car => (car.GetBodyConfig().Category != BodyCategory.garage));
        }

        // Both lists are taken from the filtered inventory, so they hold only cars that can be
        // selected.
        _paintBuckets = inventory.FindAll(car =>
        {
            return car.GetBodyConfig().TransmittedCharacteristics.TransmitColor;
        });

        _toolboxes = inventory.FindAll(car =>
        {
            return car.GetBodyConfig().TransmittedCharacteristics.TransmittedAddOns.Count > 0;
        });

        // Sets up the reused widget for selection: no add-car button, at least 3 rows, clicks
        // routed to the toggle action, and the filtered list shown.
        inv.SetAddCarBtnShown(false);
        inv.gameObject.SetActive(true);
        inv.SetMinRows(3);
        inv.SetButtonAction(action);
        inv.UpdateCarsInventory(inventory);
        inv.ClearOverlays();
        inv.EnableCarButtons();
        inv.SetSliderPosition(new Vector3(0, 1.04f, 0));
        inv.SetOverflowColorized(false);
        return inv;
    }

    private WidgetCarInventory CreateSelectedPanel()
    {
        // A click on a car in the selected panel always deselects it.
        System.Action<CarProfile> action = (car) =>
        {
            UnselectCar(car);
        };

        WidgetCarInventory inv = WidgetCarInventory.Create(_selected, Direction.vertical, 14, 5, 1);
        inv.ClearOverlays();
        inv.ChangeStyle(MetroStyle.FramedLayout);
        inv.SetSliderEnable(false);
        inv.SetViewportPadding(0.1f, 0.075f);
        inv.SetFixedSize(1.4f);
        inv.SetButtonAction(action);
        return inv;
    }

    private MetroWidget CreatePreviewPanel()
    {
        MetroLayout previewPanel = MetroLayout.Create(Direction.horizontal);
        previewPanel.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9PopupFrame));
        previewPanel.SetPadding(0.1f, 0f);

        WidgetButtonCar widgetCarButton = WidgetButtonCar.Create(_car);
        widgetCarButton.ClearOverlay();
        widgetCarButton.SetConstraint(MetroConstraint.Square);
        widgetCarButton.SetPadding(0.3f);
        // The car preview is display-only, so its button is disabled.
        widgetCarButton.enabled = false;
        widgetCarButton.ShowBottomInfo(WidgetCar.BottomInfo.Level);
        previewPanel.Add(widgetCarButton);

        MetroLayout xpLayout = MetroLayout.Create(Direction.vertical);
        previewPanel.Add(xpLayout);

        // Labels start empty; UpdatePreview fills them.
        _xpLabel = MetroLabel.Create(string.Empty);
        xpLayout.Add(_xpLabel);

        _previewLevelLabel = MetroLabel.Create(string.Empty);
        xpLayout.Add(_previewLevelLabel);

        return previewPanel;
    }

    private MetroWidget CreateFusePanel()
    {
        MetroLayout layout = MetroLayout.Create(Direction.vertical);

        // The button starts with price 0 and disabled; UpdatePreviewAndCost at the end of this
        // method sets the real price and enabled state.
        LootItemAmount msgCostPrice = new LootItemAmount(LootItemFactory.LOOT_BUCK, 0);
        _fuseBtn = WidgetIconButton.Create("txt_popupFuseBtn", MenuSkin.ColorButtonBlue, MenuSpriteID.ICONFUSE, 1f,
            MenuSkin.FontBig, price: msgCostPrice);
        _fuseBtn.enabled = false;
        _fuseBtn.SetPadding(0.1f, 0);
        _fuseBtn.ButtonReleasedSound = ButtonReleasedSound.fuse;
        _fuseBtn.OnButtonClicked += () =>
        {
            // Set before fuse can run, so fuse knows whether a confirmation popup is on the stack
            // and must be popped first.
            bool needConfirmation = false;

            System.Action fuse = () =>
            {
                if(needConfirmation)
                {
                    AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                }

                // Copies the car's UID, body, add-ons, colors and level lock into a new profile,
                // used later as the before-state of the fusion animation.
                _carPreFusion = new CarProfile(_car.GetUID(), _car.GetBodyConfig(), _car.GetAddOnConfigs(), _car.GetPrimaryColor(), _car.GetSecondaryColor(), _car.UseLevelLock());
                // The inventory widget is detached and hidden, and a car info screen is built
                // around it, before the fuse operation runs.
                _boxPanel.Remove();
                _boxPanel.gameObject.SetActive(false);
                _menuCarInfo = MenuCarInfo.Create(_car, _boxPanel, true);
                GameOpExecutor.FuseCar(_price, _car, _selected);
            };

            GameStateLocal gameState = AutoSingleton<GameStateLocalManager>.Instance.State;
            if(gameState.Profile.LootInventory.CanAfford(_price))
            {
                KeyValueDatabase kvdb = Databases.KeyValueDB;
                // Confirmation is needed if any selected car has XP while the
                // CONFIRMATION_DESTROY_CAR_MAX_LEVEL flag (default true) is on, or has a rating
                // above CONFIRMATION_DESTROY_CAR_RATING (default 3); under the defaults, one car
                // rated 4 with no XP triggers the popup.
                needConfirmation = _selected.Find(c => (c.GetXP() > 0 && kvdb.Get(KeyValues.CONFIRMATION_DESTROY_CAR_MAX_LEVEL, true))
                                         || (c.GetRating() > kvdb.Get(KeyValues.CONFIRMATION_DESTROY_CAR_RATING, 3f))) != null;

                if(needConfirmation)
                {
                    MetroButton cancelBtn = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontBig), "txt_popupFuseConfirmationBtn1");
                    cancelBtn.OnButtonClicked += () =>
                    {
                        AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                    };

                    MetroButton doitBtn = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonBlue, MenuSkin.FontBig), "txt_popupFuseConfirmationBtn2");
                    // The confirm button runs fuse, which pops this popup first because
                    // needConfirmation is true.
                    doitBtn.OnButtonClicked += fuse;

                    MetroPopupAlert popup = MetroMenuPage.Create<MetroPopupAlert>().Setup("txt_popupFuseConfirmationTitle", "txt_popupFuseConfirmationMsg", cancelBtn, doitBtn, true, false);
                    AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
                }
                else
                {
                    fuse();
                }
            }
            else
            {
                // When the price can't be afforded, the shop helper gets a callback that fuses and
                // then calls OnCarChanged with "fuseCar" directly.
                MenuShopHelper.HandleCantAfford(_price, () =>
                {
                    fuse();
                    OnCarChanged(_car, "fuseCar");
                });
            }
        };

        layout.Add(_fuseBtn);

        UpdatePreviewAndCost();
        return layout;
    }

    private void CreateFuseAnimation(CarProfile baseCar, CarProfile fusedCar)
    {
        // The callback refreshes the XP meter on the car info screen when the popup invokes it.
        PopupCarFuse p = MetroMenuPage.Create<PopupCarFuse>().Setup(baseCar, fusedCar, _selected, () =>
        {
            _menuCarInfo.UpdateXPMeter();
        });
        p.PagePushedSound = PagePushedSound.fuse;
        AutoSingleton<MetroMenuStack>.Instance.Push(p, MetroAnimation.popup);
    }

    private void UpdateCost(int cost)
    {
        _price = new LootItemAmount(LootItemFactory.LOOT_BUCK, cost);
        _fuseBtn.SetPrice(_price);
        // Fusing stays disabled while nothing is selected, whatever the price.
        _fuseBtn.enabled = _selected.Count > 0;
    }

    private void UpdatePreview(int xp)
    {
        _xpLabel.SetText("txt_popupCarFuseXP", xp);
        // Level is looked up from the car's current XP plus the preview XP, then clamped to 0..max
        // level; e.g. with max 10 and a lookup of 12 it gives 10, which shows the max text instead
        // of 10/10.
        int level = Mathf.Clamp(Databases.CarLevelDB.GetLevel(_car.GetXP() + xp), 0, _car.GetMaxLevel());
        _previewLevelLabel.SetText("txt_widgetCarBtnLvl", _car.GetMaxLevel() == level ? "txt_widgetXPMax".Localize() : level + "/" + _car.GetMaxLevel());
    }

    private void UpdatePreviewAndCost()
    {
        CarManager carManager = AutoSingleton<CarManager>.Instance;
        int xp = 0;
        int price = 0;
        // XP and price are sums over the selected cars, each computed against the target car; an
        // empty selection gives 0 and 0.
        foreach (CarProfile selectedCar in _selected)
        {
            xp += carManager.GetXPValue(_car, selectedCar);
            price += carManager.GetFusePriceAmount(_car, selectedCar);
        }

        UpdatePreview(xp);
        UpdateCost(price);
    }

    private void UpdateFusionBonuses()
    {
        CarManager carManager = AutoSingleton<CarManager>.Instance;
        KeyValueDatabase kvdb = Databases.KeyValueDB;
        // Bonus is measured relative to the no-match factor: with factor 1 and a match factor of
        // 1.5, bonusPercent = (1.5/1 - 1)*100 = 50. Only positive bonuses get an overlay.
        float factor = kvdb.Get(KeyValues.FUSE_NO_MATCH_FACTOR, 1f);
        foreach (CarProfile selectedCar in _selected)
        {
            float xpBonusMulti = carManager.GetFuseMatchFactor(_car, selectedCar);
            float bonusPercent = ((xpBonusMulti / factor) - 1) * 100;
            if (bonusPercent > 0)
            {
                _selectedPanel.AddXPBonusOverlayOnCar(selectedCar, bonusPercent);
            }
        }

        // Inventory badges are redrawn after the selected-panel overlays.
        _boxPanel.AddXPBonusBadges(_car);
    }

    private void SelectCar(CarProfile car)
    {
        KeyValueDatabase kvdb = Databases.KeyValueDB;
        // Selection is capped at FUSE_TEAM_MAX_CARS (default 5); at the cap a click adds nothing,
        // but the layout is still refreshed.
        if (_selected.Count < kvdb.Get(KeyValues.FUSE_TEAM_MAX_CARS, 5))
        {
            //if we select a paintbucket, disable all other paintbuckets
            if (_paintBuckets.Contains(car))
            {
                DisableOtherPaintBuckets(car);
            }

            //if we select a toolbox, disable all other toolboxes of the same category
            if (_toolboxes.Contains(car))
            {
                DisableOtherAddOns(car);
            }

            _selected.Add(car);
            _boxPanel.AddSelectOverlayOnCar(car, "txt_popupFuseSelectedHeader");
        }

        RefreshLayout();
    }

    private void UnselectCar(CarProfile car)
    {
        // Removing the overlay and re-enabling related buttons undoes what SelectCar did.
        _selected.Remove(car);
        _boxPanel.ClearOverlayOnCar(car);

        if (_paintBuckets.Contains(car))
        {
            // Every paint bucket becomes selectable again, since at most one could have been
            // selected.
            EnableAllPaintBuckets();
        }

        if (_toolboxes.Contains(car))
        {
            EnableAddOns(car);
        }

        RefreshLayout();
    }

    private void DisableOtherPaintBuckets(CarProfile paintbucket)
    {
        foreach (CarProfile otherPaintBuckets in _paintBuckets)
        {
            if (otherPaintBuckets != paintbucket)
            {
                _boxPanel.DisableCarButton(otherPaintBuckets);
            }
        }
    }

    private void EnableAllPaintBuckets()
    {
        foreach (CarProfile paintbucket in _paintBuckets)
        {
            _boxPanel.EnableCarButton(paintbucket);
        }
    }

    private void DisableOtherAddOns(CarProfile toolbox)
    {
        // Only toolboxes holding an add-on in the selected toolbox's category are blocked; the
        // selected one itself is skipped.
        AddOnCategory category = GetToolboxAddOnCategory(toolbox);

        foreach (CarProfile otherToolBox in _toolboxes)
        {
            if (otherToolBox == toolbox)
            {
                continue;
            }

            if (otherToolBox.HasAddOnInCategory(category))
            {
                _boxPanel.DisableCarButton(otherToolBox);
            }
        }
    }

    private void EnableAddOns(CarProfile toolbox)
    {
        // Uses the same category lookup as DisableOtherAddOns, so the buttons it disabled are
        // enabled again.
        AddOnCategory category = GetToolboxAddOnCategory(toolbox);

        foreach (CarProfile otherToolBox in _toolboxes)
        {
            if (otherToolBox == toolbox)
            {
                continue;
            }

            if (otherToolBox.HasAddOnInCategory(category))
            {
                _boxPanel.EnableCarButton(otherToolBox);
            }
        }
    }

    /// <summary>
    /// Returns the last transmitted add-on category that the toolbox actually has; it falls back to
    /// spoiler if none match or the list is empty.
    /// </summary>
    private AddOnCategory GetToolboxAddOnCategory(CarProfile toolbox)
    {
        BodyConfig bodyConfig = toolbox.GetBodyConfig();
        List<AddOnCategory> addOns = bodyConfig.TransmittedCharacteristics.TransmittedAddOns;
        AddOnCategory addOnCategory = AddOnCategory.spoiler;
        foreach (AddOnCategory a in addOns)
        {
            if (toolbox.HasAddOnInCategory(a))
            {
                addOnCategory = a;
            }
        }
        return addOnCategory;
    }

    /// <summary>
    /// The selected panel is refreshed first so UpdateFusionBonuses can place overlays on the cars
    /// it now shows.
    /// </summary>
    private void RefreshLayout()
    {
        _selectedPanel.UpdateCarsInventory(_selected);
        UpdatePreviewAndCost();
        UpdateFusionBonuses();
    }
}
