/*
 * Event garage page. It lists the player's cars that meet the event mode's body category and body
 * id requirements, or shows a tilted "no cars" message when none do. Below the list it shows the
 * event timer and a random-car button priced at the mode's play price. Setup must build the
 * inventory before the buttons, because CreateCarInventory sets _hasValidCars and CreateButtons
 * reads it. Tapping a car opens MenuEventCarInfo, which returns here through its back button.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuEventGarage : MenuContent
{
    private GameModeEvent _gme;
    private GameModeConfig _gmc;
    /// <summary>
    /// Set by CreateCarInventory; enables or disables the random-car button.
    /// </summary>
    private bool _hasValidCars;

    public MenuEventGarage()
    {
    }

    public static MenuEventGarage Create (GameModeEvent gme, GameModeConfig gmc)
    {
        var go = new GameObject("MenuEventGarage");
        return go.AddComponent<MenuEventGarage>().Setup(gme, gmc);
    }

    public override MetroWidget Navigation()
    {
        return TitleWithBackButton(_gmc.Visuals.Title, null, MenuSkin.FontDefault);
    }

    /// <summary>
    /// Back goes to a new event info page with no tab selected.
    /// </summary>
    public override void OnBackButton()
    {
        MenuContainer.Instance.AddContent(MenuEventInfo.Create(_gme, _gmc), WidgetTabsBar.Tabs.none, true);
    }

    public MenuEventGarage Setup(GameModeEvent gme, GameModeConfig gmc)
    {
        this._gme = gme;
        this._gmc = gmc;

        MetroLayout vtl = MetroLayout.Create(Direction.vertical);
        this.Add(vtl);

        // Must come before CreateButtons so that _hasValidCars is set.
        vtl.Add(this.CreateCarInventory());

        MetroLayout bottomBox = MetroLayout.Create(Direction.vertical);
        bottomBox.SetFixedSize(1f);
        vtl.Add(bottomBox);
        bottomBox.Add(this.CreateButtons());

        return this;
    }

    private MetroWidget CreateButtons ()
    {
        MetroLayout buttons = MetroLayout.Create(Direction.horizontal);
        WidgetTimerEvent timer = WidgetTimerEvent.Create(_gme, MenuSkin.FontDefault, MetroAlign.Center);
        // Expiry and invalidation both send the player back to the events tab.
        timer.OnEventExpiration += OnTimerExpired;
        timer.OnEventInvalidated += OnTimerInvalidated;
        buttons.Add(timer);

        MetroButton randomCarBtn = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontBig));
        randomCarBtn.ButtonReleasedSound = ButtonReleasedSound.play;
        randomCarBtn.OnButtonClicked += PlayRandomCar;
        // With no eligible car, the random button is disabled and restyled as disabled further
        // below.
        randomCarBtn.enabled = _hasValidCars;
        buttons.Add(randomCarBtn);

        MetroLayout centerLayout = MetroLayout.Create(Direction.horizontal);
        randomCarBtn.Add(centerLayout);

        MetroLabel randomLabel = MetroLabel.Create("txt_menuCarSelectionRandom");
        randomLabel.SetMass(2f);
        centerLayout.Add(randomLabel);

        // One inventory widget per play-price entry, shown beside the label.
        foreach (LootItemAmount pricing in _gmc.Requirements.PlayPrice)
        {

            centerLayout.Add(MetroWidgetInventory.Create(pricing, 0.75f, Direction.horizontal, true, false));

        }

        if (!_hasValidCars)
        {
            randomCarBtn.ChangeStyle(MetroStyle.ButtonDisabled);
        }
        
        return buttons;
    }

    private MetroWidget CreateCarInventory ()
    {
        // Works on a copy, so filtering does not touch the car manager's inventory list.
        List<CarProfile> cars = new List<CarProfile>(AutoSingleton<CarManager>.Instance.GetCarInventory());
        
        // An invalid body category or an empty body id means that requirement is not filtered.
        if (_gmc.Requirements.BodyCategory != BodyCategory.invalid)
        {
            cars.RemoveAll(c => c.GetBodyConfig().Category != _gmc.Requirements.BodyCategory);
        }

        if (!string.IsNullOrEmpty(_gmc.Requirements.BodyId))
        {
            cars.RemoveAll(c => !c.GetBodyConfig().BodyID.Equals(_gmc.Requirements.BodyId));
        }

        _hasValidCars = cars.Count > 0;

        if (_hasValidCars)
        {
            WidgetCarInventory carInventory = WidgetCarInventory.Create(cars, Direction.vertical, 12, 5, 4, true, "sortGarage", false, false);
            carInventory.ChangeStyle(MetroStyle.FramedLayout);
            carInventory.SetViewportPadding(0.1f, 0.075f);
            carInventory.SetButtonAction(OnCarBtnClick);
            return carInventory;
        }
        else
        {
            // There is no car matching the requirements, so we display a message instead of the inventory.
            MetroLayout outerLayout = MetroLayout.Create(MetroStyle.FramedLayout, Direction.vertical);
            outerLayout.Add(MetroSpacer.Create());

            MetroLabel bigMessage = MetroLabel.Create(new MetroStyleCarButtonOverlay(), "txt_menuEventGarageNoCars");
            bigMessage.SetFont(MenuSkin.FontBig);
            bigMessage.SetFixedSize(1f);
            bigMessage.SetPadding(1.5f, 0f);
            bigMessage.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9TextTag));
            outerLayout.Add(bigMessage);

            MetroLabel smallMessage = MetroLabel.Create(new MetroStyleCarButtonOverlay(), StringLocalizationExtension.Localize("txt_menuEventGarageNoCarsDescr").Wrap(32));
            smallMessage.SetPadding(1.5f, 0);
            smallMessage.SetFixedSize(1.5f);
            smallMessage.SetFont(MenuSkin.FontDefault);
            smallMessage.AlignmentOffset += 0.2f;
            outerLayout.Add(smallMessage);

            outerLayout.Add(MetroSpacer.Create());

            bigMessage.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 10));
            smallMessage.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 10));
            
            return outerLayout;
        }
    }

    /// <summary>
    /// Same random pick as the end-run page: the preferred comparison spec, or a random one when it
    /// is Unknow. TryGameStart gets a callback that shows the random-car popup, which then starts
    /// the game. A null car shows the broken-cars message.
    /// </summary>
    private void PlayRandomCar()
    {
        CarProfileComparerType spec = _gmc.Requirements.PreferedComparerType;
        if (spec == CarProfileComparerType.Unknow)
        {
            spec = AutoSingleton<CarManager>.Instance.GetRandomCompareSpec();
        }
        CarProfile car = AutoSingleton<CarManager>.Instance.GetRandomGoodCar(spec, _gmc.Requirements.BodyCategory, _gmc.Requirements.BodyId);
        if (car != null)
        {
            System.Action onAnimationComplete = () =>
            {
                MenuGameHelper.PlayGame(car, _gme, _gmc);
            };

            MenuGameHelper.TryGameStart(
                car,
                _gme,
                _gmc,
                () =>
                {
                    PopupRandomCar popupRandom = MetroMenuPage.Create<PopupRandomCar>().Setup(car, spec, onAnimationComplete);
                    AutoSingleton<MetroMenuStack>.Instance.Push(popupRandom, MetroAnimation.popup);
                    popupRandom.StartAnimation();
                }
            );
        }
        else
        {
            PopupMessage popupmessage = MetroMenuPage.Create<PopupMessage>().Setup("txt_popupBrokenCarsTitle", "txt_popupBrokenCarsMsg");
            AutoSingleton<MetroMenuStack>.Instance.Push(popupmessage, MetroAnimation.popup);
        }
    }

    private void OnCarBtnClick(CarProfile car)
    {
        // Passes this garage so the car info page can return to it.
        MenuContainer.Instance.AddContent(MenuEventCarInfo.Create(car, _gme, _gmc, this), WidgetTabsBar.Tabs.events, false);
    }

    private void OnTimerExpired()
    {
        // Change Tab
        MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.events);
    }

    private void OnTimerInvalidated()
    {
        // Change Tab
        MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.events);
    }
}
