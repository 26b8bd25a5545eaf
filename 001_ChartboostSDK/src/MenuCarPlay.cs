/*
 * Shows a car's info widget with one button under it: repair if the car is broken, otherwise play
 * if the car is playable and a play callback was given. Setup stacks the widget and button layout
 * in a top attach, and inventory events for fusing or repairing rebuild the button layout. The
 * play button runs the caller's callback directly.
 */
using System;
using Logic;
using UnityEngine;

public class MenuCarPlay : MenuContent
{
	protected System.Action _onPlay;
	protected CarProfile _car;
	MetroLayout _buttonsLayout;
	WidgetCarInfo _widgetCarInfo;
    
	
	
	public static MenuCarPlay Create(CarProfile car, GameModeEvent gme, Action onPlay)
	{
		var go = new GameObject("MenuCarPlay");

		return go.AddComponent<MenuCarPlay>().Setup(car, gme, onPlay);
	}
	
	
	public override MetroWidget Navigation()
	{
		return TitleWithBackButton(_car.GetDisplayName(), null, null);
	}
	
	/// <summary>
	/// Back does nothing here; this view takes no navigation action of its own.
	/// </summary>
	public override void OnBackButton()
	{
	}
	
	protected MenuCarPlay Setup(CarProfile car, GameModeEvent gme, Action onPlay)
	{
		_car = car;
		_onPlay = onPlay;
		
		var attach = MetroAttach.Create(Attach.top, 4f);
		Add(attach);
		
		// Car info
		_widgetCarInfo = WidgetCarInfo.Create(_car, false);
		attach.Add(_widgetCarInfo);

		// Buttons
		_buttonsLayout = CreateButtonsLayout();
		attach.Add(_buttonsLayout);

		return this;
	}

	/// <summary>
	/// Unity calls this inside AddComponent, before Setup, so the listener is active before the car
	/// is set.
	/// </summary>
	void OnEnable()
	{
		AutoSingleton<GameStateLocalManager>.Instance.State.Profile.CarInventory.AddInventoryChangeListener(OnCarInventoryChanged);
	}

	void OnDisable()
	{
		if(AutoSingleton<GameStateLocalManager>.IsCreated())
		{
			AutoSingleton<GameStateLocalManager>.Instance.State.Profile.CarInventory.RemoveInventoryChangeListener(OnCarInventoryChanged);
		}
	}
	
	protected virtual MetroLayout CreateButtonsLayout()
	{
		var layout = MetroLayout.Create(Direction.vertical);
		var carIsBroken = AutoSingleton<CarManager>.Instance.IsCarBroken(_car);
		
		// Leaves the layout empty when the car is not broken and either no callback was given or
		// the car is not playable.
		if (carIsBroken)
		{
			layout.Add(CreateRepairButton());
		}
		else if (_onPlay != null && !carIsBroken && AutoSingleton<CarManager>.Instance.IsCarPlayable(_car))
		{
			layout.Add(CreatePlayButton());
		}
		
		return layout;
	}
	
	
	MetroButton CreateRepairButton()
	{
		var btn = MetroButton.Create(new MetroStyleMenuButtonPadded(MenuSkin.ColorButtonGreen, MenuSkin.FontBig), "txt_popupCarInfoRepairBtn");
		btn.SetFont(MenuSkin.FontMedium);
		btn.OnButtonClicked += () =>
		{
            Action onTryRepairAction = () =>
            {
                var repairPrice = AutoSingleton<CarManager>.Instance.GetRepairPrice(_car);
                GameOpExecutor.RepairCar(repairPrice, _car);
            };
            
            // Declining rebuilds the button layout, as RefreshButtons does.
            Action onDecline = () =>
            {
                var buttons = CreateButtonsLayout();
                _buttonsLayout.Parent.Replace(_buttonsLayout, buttons).Destroy();
                _buttonsLayout = buttons;
            };
            
            var message = string.Format("txt_popupConfirmationRepair".Localize(), _car.GetDisplayName().Localize());
            var popup = MetroMenuPage.Create<PopupLootChangeConfirmation>().Setup(message, () => AutoSingleton<CarManager>.Instance.GetRepairPrice(_car),  onTryRepairAction, onDecline, true);
            popup.SetButtonYesLabel("txt_repair");
            AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
		};
		return btn;
	}
	
	
	MetroButton CreatePlayButton()
	{
		var btn = MetroButton.Create(new MetroStyleMenuButtonPadded(MenuSkin.ColorButtonGreen, MenuSkin.FontBig), "txt_popupCarInfoPlayBtn");
		// The caller's action is attached as is, so a click invokes it with no checks here.
		btn.OnButtonClicked += _onPlay;
		return btn;
	}

    void OnCarInventoryChanged(DictDataNode<CarProfile> Inventory, object context)
    {
        switch (context as string)
        {
            case "fuseCar":
                // A fuse changes the car's XP, so the meter is updated before the buttons are
                // rebuilt.
                _widgetCarInfo.UpdateXPMeter();
                RefreshButtons();
                break;
            case "repairCar":
                RefreshButtons();
                break;
        }
    }

    /// <summary>
    /// Assumes Setup has already placed _buttonsLayout in a parent; the old layout is destroyed
    /// once replaced.
    /// </summary>
    void RefreshButtons()
    {
        //remove existing buttons
        MetroLayout buttons = CreateButtonsLayout();
        _buttonsLayout.Parent.Replace(_buttonsLayout, buttons).Destroy();
        _buttonsLayout = buttons;
    }

}
