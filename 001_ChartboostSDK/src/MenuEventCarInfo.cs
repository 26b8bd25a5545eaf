/*
 * Car detail page opened from an event garage. It keeps the event and mode config so its play
 * button starts that event, and the back button returns to the garage instance that opened it. A
 * broken car gets a repair button, kept current by the base class's status coroutine; any other
 * car gets the event play button.
 */
using UnityEngine;

public class MenuEventCarInfo : MenuCarInfo
{
    private MenuEventGarage _eventGarageMenu;
    private GameModeEvent _gme;
    private GameModeConfig _gmc;

    public MenuEventCarInfo ()
    {
    }
    /// <summary>
    /// Creates the page on a new GameObject and stores the event context before calling the base
    /// Setup, which may build the buttons from these fields.
    /// </summary>
    public static MenuEventCarInfo Create(CarProfile car, GameModeEvent gme, GameModeConfig gmc, MenuEventGarage eventGarageMenu)
    {
        var go = new GameObject("MenuEventCarInfo");
        
        var menuCarInfo = go.AddComponent<MenuEventCarInfo>();
        menuCarInfo._eventGarageMenu = eventGarageMenu;
        menuCarInfo._gme = gme;
        menuCarInfo._gmc = gmc;

        menuCarInfo.Setup(car, null, true);

        return menuCarInfo;
    }

    public override void OnBackButton()
    {
        // Reuses the garage object passed to Create instead of building a new one.
        MenuContainer.Instance.AddContent(this._eventGarageMenu, WidgetTabsBar.Tabs.events, true);
    }

    protected override MetroLayout CreateButtonsLayout()
    {
        MetroLayout outerBox = MetroLayout.Create(Direction.vertical);
        outerBox.Add(MetroSpacer.Create(.05f));
        bool isCarBroken = AutoSingleton<CarManager>.Instance.IsCarBroken(this._car);

        MetroLayout buyInfoBox = MetroLayout.Create(Direction.horizontal);
        outerBox.Add(buyInfoBox);
        MetroLayout buyBox = MetroLayout.Create(Direction.horizontal);
        outerBox.Add(buyBox);

        // The coroutine is kept in the inherited field, so the base class can presumably stop it
        // later.
        if (isCarBroken)
        {
            this._updateRepairButtonStatusCR = this.UpdateRepairButtonStatusCR();
            base.StartCoroutine(this._updateRepairButtonStatusCR);
            buyBox.Add(this.CreateRepairButton(true));
        }
        else
        {
            buyBox.Add(this.CreatePlayButton(_gme, _gmc, true));
        }

        outerBox.Add(MetroSpacer.Create(.05f));
        return outerBox;
    }
}
