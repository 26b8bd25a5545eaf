/*
 * Shows one garage car's details and, when asked, a block of action buttons: sell, fuse, repair or
 * play. Setup builds the car widget and button block and starts any tutorials tied to this car.
 * CreateButtonsLayout rebuilds the whole block from the car's current state. RefreshButtons swaps
 * in a new block after inventory events or a finished repair. While the car is broken, a coroutine
 * keeps the repair price label current. The level flag recorded at setup is compared again on
 * disable to decide whether to offer the showroom popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Logic;
using UnityEngine;

public class MenuCarInfo : MenuContent
{
	/// <summary>
	/// The car being shown; every button handler and inventory callback compares against or acts on
	/// this profile.
	/// </summary>
	protected CarProfile _car;
	MetroButton _sellBtn;
	MetroLayout _buttonsLayout;
	MetroLabel _repairCostLbl;
	WidgetCarInfo _widgetCarInfo;
	WidgetCarInventory _inv;
	/// <summary>
	/// Handle of the running repair polling coroutine, kept so a rebuild can stop the old one
	/// before starting another.
	/// </summary>
	protected IEnumerator _updateRepairButtonStatusCR;
	/// <summary>
	/// Max-level state at setup, updated by OnLevelUp; OnDisable uses it to tell whether the car
	/// reached max level while this view was open.
	/// </summary>
	bool _hasReachedMaxLvl;
    
	
	/// <summary>
	/// Unity runs OnEnable inside AddComponent, so the inventory listeners are registered before
	/// Setup assigns the car.
	/// </summary>
	public static MenuCarInfo Create(CarProfile car, WidgetCarInventory inv, bool showActions = true)
	{
		var go = new GameObject("MenuCarInfo");

		return go.AddComponent<MenuCarInfo>().Setup(car, inv, showActions);
	}
	
	
	public override MetroWidget Navigation()
	{
		return TitleWithBackButton(_car.GetDisplayName(), null, null);
	}
	
	public override void OnBackButton()
	{
		MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.garage);
	}
	
	protected MenuCarInfo Setup(CarProfile car, WidgetCarInventory inv, bool showActions)
	{
		_car = car;
		_inv = inv;
		_hasReachedMaxLvl = _car.IsMaxLevel();
		
		var layout = MetroLayout.Create(Direction.vertical);
		Add(layout);
		
		// Car info
		_widgetCarInfo = WidgetCarInfo.Create(_car, true);
        _widgetCarInfo.SetFixedSize(3.7f);
        _widgetCarInfo.OnLevelUp += OnLevelUp;
		layout.Add(_widgetCarInfo);

		// Buttons
		if (showActions)
		{
			_buttonsLayout = CreateButtonsLayout();
			layout.Add(_buttonsLayout);
		}

		// Tutorials are chosen by body ID, so only the special body configs "ToolBox" and
		// "PaintBucket" trigger their intro tutorials.
		var tutorialManager = AutoSingleton<TutorialManager>.Instance;
	    if (string.Compare(car.GetBodyConfig().BodyID, "ToolBox") == 0)
	        tutorialManager.ShowTutorialIfNotComplete(TutorialType.toolbox, shown => { }, true);

        if (string.Compare(car.GetBodyConfig().BodyID, "PaintBucket") == 0)
	        tutorialManager.ShowTutorialIfNotComplete(TutorialType.paintbucket, shown => { }, true);
	    
	    // During an active sell sequence, the sell tutorial runs first; only if it was shown does
	    // the sequence step run, and that step calls ShowSellTutorial to point at the sell button.
	    if (tutorialManager.IsTutorialActive(TutorialType.sellSequence))
        {
	            tutorialManager.MaybeShowTutorial(TutorialType.sell, (bool shown) =>
		        {
		            if (shown)
		            {
		                tutorialManager.MaybeShowTutorial(TutorialType.sellSequence, ShowSellTutorial, true);
		            }
		        }, true);
        }
         
		return this;
	}

	void OnEnable()
	{
		AutoSingleton<GameStateLocalManager>.Instance.State.Profile.CarInventory.AddInventoryDeleteListener(OnCarRemoved);
		AutoSingleton<GameStateLocalManager>.Instance.State.Profile.CarInventory.AddInventoryChangeListener(OnCarInventoryChanged);
	}

	void OnDisable()
	{
		// Unregisters only when the state manager still exists, so disabling does not go through
		// Instance when it has not been created.
		if(AutoSingleton<GameStateLocalManager>.IsCreated())
		{
			AutoSingleton<GameStateLocalManager>.Instance.State.Profile.CarInventory.RemoveInventoryDeleteListener(OnCarRemoved);
			AutoSingleton<GameStateLocalManager>.Instance.State.Profile.CarInventory.RemoveInventoryChangeListener(OnCarInventoryChanged);
		}
		
		// Offers the showroom popup if the car is now max level but was not when the view opened
		// and OnLevelUp did not record it; if OnLevelUp already set the flag, this is false and
		// the popup is not pushed twice.
		ShowShowroomPopup(!_hasReachedMaxLvl && _car.IsMaxLevel());
	}
	
	
	/// <summary>
	/// Builds two rows: sell and fuse on the first, then either repair (broken car) or play. Each
	/// call makes new buttons and resets _sellBtn, so RefreshButtons can replace the whole block.
	/// </summary>
	protected virtual MetroLayout CreateButtonsLayout()
	{
		_sellBtn = null;
		var layout = MetroLayout.Create(Direction.vertical);
		layout.Add(MetroSpacer.Create(0.05f));
		
		var carIsBroken = AutoSingleton<CarManager>.Instance.IsCarBroken(_car);
		var carInventoryCount = AutoSingleton<CarManager>.Instance.GetCarInventoryCount();
		
		MetroLayout buttonsRow1 = MetroLayout.Create(Direction.horizontal);
		layout.Add(buttonsRow1);
		
		MetroLayout buttonsRow2 = MetroLayout.Create(Direction.horizontal);
		layout.Add(buttonsRow2);
		
		// Selling needs at least two cars in the inventory and a positive sell value; with one car
		// the button is disabled.
		bool sellEnabled = carInventoryCount > 1 && _car.GetSellValue() > 0;
		
		_sellBtn = CreateSellButton(sellEnabled);
		buttonsRow1.Add(_sellBtn);

        // && binds tighter than ||, so this is (more than one car, max level above 1, not yet
        // maxed) or (maxed, max level above 1, and a garage-type car exists).
        var shouldShowUpgradeButton = carInventoryCount > 1 &&
            _car.GetMaxLevel() > 1 && !_car.IsMaxLevel() || (_car.IsMaxLevel() && _car.GetMaxLevel() > 1 &&
            AutoSingleton<CarManager>.Instance.HasGarageTypeCar()); //We can also show if the car is maxed, but it has white rarity. Only in case the player has white car to fuse to.
		buttonsRow1.Add(CreateFuseButton(shouldShowUpgradeButton));
		
		if (carIsBroken)
		{
			// Stops any earlier poller before starting a new one, so repeated rebuilds leave at
			// most one coroutine updating the label.
			if (_updateRepairButtonStatusCR != null) StopCoroutine(_updateRepairButtonStatusCR);
			_updateRepairButtonStatusCR = UpdateRepairButtonStatusCR();
			StartCoroutine(_updateRepairButtonStatusCR);
			
			buttonsRow2.Add(CreateRepairButton());
		}
		else
		{
			// Play is enabled only when the car widget exists and reports a valid car; the road
			// trip event and config supply the price and start parameters.
			var validCar = _widgetCarInfo != null && _widgetCarInfo.IsValidCar();
			var gme = AutoSingleton<GameStateRemoteSyncManager>.Instance.State.GameModeEvents.GetWithModeID("roadtrip");
			var gmc = Databases.GameModeDB.GetRoadtripConfig();
			buttonsRow2.Add(CreatePlayButton(gme, gmc, validCar));
		}
		
		layout.Add(MetroSpacer.Create(0.05f));
		return layout;
	}

    /// <summary>
    /// Moves the sell button into a tutorial overlay with an arrow, then puts it back on the first
    /// click. The arrow offset is (extents.x/4, -1.5·extents.y, -1); with extents (2, 1) that gives
    /// (0.5, -1.5, -1).
    /// </summary>
    private void ShowSellTutorial(bool shown)
    {
	    if (shown)
	    {
		    var tutorial = WidgetTutorialPanel.Create();
		    MenuContainer.Instance.Add(tutorial);
		    MenuContainer.Instance.Reflow();
		    var sellBtnBounds = RendererBounds.ComputeBounds(_sellBtn.transform);
		    var arrow = TutorialArrow.Create(_sellBtn.transform, 
			    new Vector3(sellBtnBounds.extents.x/2 - (sellBtnBounds.extents.x/4), -sellBtnBounds.size.y+sellBtnBounds.extents.y/2, -1));
		    arrow.transform.parent = _sellBtn.transform;
            var parent = _sellBtn.Parent; 
		    tutorial.Add(_sellBtn.Remove());
            // The handler stays subscribed, so the null check limits the restore to one time.
            // Inserting at index 0 returns the button to the first slot, where CreateButtonsLayout
            // put it.
            _sellBtn.OnButtonClicked += () =>
            {
                if(tutorial != null)
                {
                    parent.Insert(0, _sellBtn.Remove());
                    tutorial.Remove().Destroy();
                    tutorial = null;
                    Destroy(arrow);
                    MenuContainer.Instance.SetTutorialMode(false);
                }
            };
	   }       
    }

	/// <summary>
	/// Runs every frame while the car is broken, rewriting the label with the current repair price.
	/// Once repaired, it waits for the end of the frame and rebuilds the buttons so play replaces
	/// repair.
	/// </summary>
	protected IEnumerator UpdateRepairButtonStatusCR()
	{
		var carManager = AutoSingleton<CarManager>.Instance;
		while (carManager.IsCarBroken(_car))
		{
			if (_repairCostLbl != null)
				_repairCostLbl.SetText(AutoSingleton<CarManager>.Instance.GetRepairPrice(_car).Amount.ToString());
			yield return null;
		}
		yield return new WaitForEndOfFrame();
		RefreshButtons();
	}
	
	
	protected MetroButton CreateRepairButton(bool enabled = true)
	{
		var btn = WidgetIconButton.Create(new MetroStyleMenuButtonPadded(0.1f, MenuSkin.ColorButtonGreen, MenuSkin.FontBig),
			"txt_popupCarInfoRepairBtn", MenuSpriteID.ICONREPAIR,
			1f, true,
			AutoSingleton<CarManager>.Instance.GetRepairPrice(_car), 0.7f);
		
		if (!enabled)
			btn.ChangeStyle(MetroStyle.ButtonDisabled);
		
		btn.OnButtonClicked += () =>
		{
		    AutoSingleton<TutorialManager>.Instance.ShowTutorialIfNotComplete(TutorialType.repair, shown =>
            {
                Action onTryRepairAction = () =>
                {
                    var repairPrice = AutoSingleton<CarManager>.Instance.GetRepairPrice(_car);
                    GameOpExecutor.RepairCar(repairPrice, _car);
                };
                
                Action onDecline = () =>
                {
                    RefreshButtons();
                };
		        
                var message = string.Format("txt_popupConfirmationRepair".Localize(), _car.GetDisplayName().Localize());
                // The popup gets a price function rather than a fixed amount, so it reads the
                // current repair price when shown; declining rebuilds the buttons.
                var popup = MetroMenuPage.Create<PopupLootChangeConfirmation>().Setup(message, () => AutoSingleton<CarManager>.Instance.GetRepairPrice(_car),  onTryRepairAction, onDecline, true);
                popup.SetButtonYesLabel("txt_repair");
                AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);   
            }, true);
		};
		// Kept so the polling coroutine can refresh this label; a later rebuild overwrites it with
		// the new button's label.
		_repairCostLbl = btn.GetAmountLabel();
		btn.enabled = enabled;
		return btn;
	}
	
	
	protected MetroButton CreateFuseButton(bool enabled = true)
	{
		var btn = WidgetIconButtonVertical.Create(new MetroStyleMenuButtonPadded(0.1f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium),
			"txt_popupCarInfoFuseBtn", MenuSpriteID.ICONFUSE,
			1f);
		
		// Disabled buttons get the disabled style and also have the component turned off below.
		if (!enabled)
			btn.ChangeStyle(MetroStyle.ButtonDisabled);
		
		btn.OnButtonClicked += () =>
		{
            AutoSingleton<TutorialManager>.Instance.ShowTutorialIfNotComplete(TutorialType.fusion, shown =>
            {
                // Opens the fuse screen for this car in the garage tab once the fusion tutorial
                // has been handled.
                MenuContainer.Instance.AddContent(MenuCarFuse.Create(_car, _inv), WidgetTabsBar.Tabs.garage);
            }, true);
		};
		
		btn.enabled = enabled;
		return btn;
	}
	
	
	protected MetroButton CreateSellButton(bool enabled = true)
	{
		var btn = WidgetIconButtonVertical.Create(new MetroStyleMenuButtonPadded(0.1f, MenuSkin.ColorButtonYellow, MenuSkin.FontMedium),
			"txt_popupCarInfoSellBtn", MenuSpriteID.ICONSELL,
			1f);
		
		if (!enabled)
			btn.ChangeStyle(MetroStyle.ButtonDisabled);
		
		btn.OnButtonClicked += () =>
		{
            AutoSingleton<TutorialManager>.Instance.MaybeShowTutorial(TutorialType.sell, shown =>
            {
                var keyValues = Databases.KeyValueDB;
                // Confirmation is needed if the car has any XP and the key value (default true) is
                // set, or if its rating is above the key value (default 3). Example: rating 4 with
                // defaults needs confirmation even with zero XP.
                bool needConfirmation = (_car.GetXP() > 0 && keyValues.Get(KeyValues.CONFIRMATION_DESTROY_CAR_MAX_LEVEL, true)) ||
                    (_car.GetRating() > keyValues.Get(KeyValues.CONFIRMATION_DESTROY_CAR_RATING, 3f));

                // Runs after the first sell popup; with confirmation, a second alert asks again,
                // and only its second button pops the alert and sells.
                Action sellAction = () =>
                {
                    if (needConfirmation)
                    {
                        //Create buttons
                            var btn1 = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontBig), "txt_popupSellConfirmationBtn1");
                            btn1.OnButtonClicked += () =>
                                {
                                    AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                                };
                            
                            var btn2 = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonYellow, MenuSkin.FontBig), "txt_popupSellConfirmationBtn2");
                            btn2.OnButtonClicked += () =>
                                {
                                    AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                                    GameOpExecutor.SellCar(_car);
                                };
                            //Create popup message
                            var alert = MetroMenuPage.Create<MetroPopupAlert>().Setup("txt_popupSellConfirmationTitle", "txt_popupSellConfirmationMsg",
                                btn1, btn2, true, false);
                            AutoSingleton<MetroMenuStack>.Instance.Push(alert, MetroAnimation.popup);
                    }
                    else
                    {
                        GameOpExecutor.SellCar(_car);
                    }
                };
                
                var message = MetroMenuPage.Create<PopupCarSellConfirmation>().Setup("txt_popupConfirmationSell",
                    _car, sellAction);
                AutoSingleton<MetroMenuStack>.Instance.Push(message, MetroAnimation.popup);  
            }, true);
		    
		};
		
		btn.enabled = enabled;
		return btn;
	}
	
	
	protected MetroButton CreatePlayButton(GameModeEvent gme, GameModeConfig gmc, bool enabled = true)
	{
		var btn = WidgetIconButton.Create(new MetroStyleMenuButtonPadded(0.1f, MenuSkin.ColorButtonRed, MenuSkin.FontVeryBig),
			"txt_menuMainPlay", MenuSpriteID.ICONNEWRACE,
			1.5f, true, gmc.Requirements.PlayPrice[0], 0.8f);
		btn.SetPadding(0.1f, 0.2f);
		btn.ButtonReleasedSound = ButtonReleasedSound.play;
		
		if (!enabled)
			btn.ChangeStyle(MetroStyle.ButtonDisabled);
		
		btn.OnButtonClicked += () =>
		{
			MenuGameHelper.TryGameStart(_car, gme, gmc);
		};
		btn.enabled = enabled;
		return btn;
	}
	
	
    /// <summary>
    /// Returns to the garage tab when the displayed car is among the removed cars, so the view
    /// never shows a profile that is gone.
    /// </summary>
    private void OnCarRemoved(Dictionary<string, CarProfile> removedCars)
    {
        if (removedCars.ContainsValue(_car))
            OnBackButton();
    }

    private void OnCarInventoryChanged(DictDataNode<CarProfile> Inventory, object context)
    {
        // Only the "fuseCar" and "repairCar" contexts rebuild the buttons; every other change is
        // ignored.
        switch (context as string)
        {
            case "fuseCar":
            case "repairCar":
             
                RefreshButtons();

                if ((context as string) == "repairCar")
                    if (_updateRepairButtonStatusCR != null)
                        StopCoroutine(_updateRepairButtonStatusCR);
                break;
        }
    }



    /// <summary>
    /// Does nothing when the view was built without actions. Replace returns the old block, which
    /// is destroyed after the new one takes its place.
    /// </summary>
    private void RefreshButtons()
    {
        if (_buttonsLayout != null)
        {
            MetroLayout buttons = CreateButtonsLayout();
            _buttonsLayout.Parent.Replace(_buttonsLayout, buttons).Destroy();
            _buttonsLayout = buttons;
        }
    }

    /// <summary>
    /// Records the new max-level state before showing the popup, so OnDisable does not offer it
    /// again.
    /// </summary>
    private void OnLevelUp(bool maxLevel)
    {
        _hasReachedMaxLvl = maxLevel;
        ShowShowroomPopup(_hasReachedMaxLvl);
    }
    
    private void ShowShowroomPopup(bool isLevelUp)
    {
	    // The popup is pushed only for a level-up when no showroom car exists yet for this body
	    // config.
	    if (isLevelUp && AutoSingleton<CarManager>.Instance.GetShowroomCar(_car.GetBodyConfig()) == null)
	    {
		    var popup = MetroMenuPage.Create<PopupShowroom>().Setup(_car);
		    popup.SetShowOffCarAction(() => {});
            AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
	    }
    }

    public void UpdateXPMeter()
    {
        _widgetCarInfo.UpdateXPMeter();
    }
}
