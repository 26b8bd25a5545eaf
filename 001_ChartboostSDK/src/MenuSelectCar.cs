/*
 * Shows the player's car inventory with the current car marked and reports one car back through a
 * callback. Picking a car stores it as _current and runs OnBackButton, so a pick and a plain back
 * both end in the same callback. Backing out without a pick reports the car passed to Create.
 */
using UnityEngine;

public class MenuSelectCar : MenuContent
{
    private System.Action<CarProfile> _onCarSelection;
    private WidgetCarInventory _inventoryPanel;
    private MetroButton _repairAllButton;
    private CarProfile _current;
    private string _title;

    public MenuSelectCar() { }

    public static MenuSelectCar Create(string title, CarProfile current,
                                       System.Action<CarProfile> onCarSelection)
    {
        GameObject go = new GameObject("MenuSelectCar");
        return go.AddComponent<MenuSelectCar>().Setup(title, current, onCarSelection);
    }

    public override MetroWidget Navigation()
    {
        return TitleWithBackButton(_title);
    }

    /// <summary>
    /// Nothing happens when no callback was given. Otherwise the callback gets _current: the
    /// original car, or the one just picked.
    /// </summary>
    public override void OnBackButton()
    {
        if (_onCarSelection != null)
        {
            _onCarSelection.Invoke(_current);
        }
    }

    private MenuSelectCar Setup(string title, CarProfile current,
                                System.Action<CarProfile> onCarSelection)
    {
        _title = title;
        _current = current;
        _onCarSelection = onCarSelection;

        // Main layout.
        MetroLayout main = MetroLayout.Create(Direction.vertical);
        Add(main);
        
        // Create garage for selection.
        _inventoryPanel = CreateBoxPanel();
        
        _inventoryPanel.AddSelectOverlayOnCar(_current, "txt_popupFuseSelectedHeader");
        _inventoryPanel.SetMass(11);
        main.Add(_inventoryPanel);

        return this;
    }

    private WidgetCarInventory CreateBoxPanel()
    {
        // Example: opened with car A, tapping car B sets _current to B, and OnBackButton then
        // passes B to the callback.
        System.Action<CarProfile> carCall = (CarProfile car) =>
            {
                _current = car;
                OnBackButton();
            };

        WidgetCarInventory box = WidgetCarInventory.Create(AutoSingleton<CarManager>.Instance.GetCarInventory(),
            Direction.vertical, 14,
            5,
            4, 
            true, name,false,false);
        box.SetButtonAction(carCall);
        MenuContainer.Instance.UpdateNavigation();

        return box;
    }
}
