/*
 * Shows a showroom as a 5-column grid with one slot per ranked body config, leaving out garage
 * bodies. Setup fills every slot with an empty placeholder, then a coroutine replaces slots: a car
 * button where a car exists, or a body button where the body was encountered without a car. The
 * data comes from CarManager when no ShowroomInventory is given, and from the given inventory
 * otherwise. While enabled, the widget listens for thumbnail creation and rebuilds body buttons
 * whose thumbnails were still pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WidgetCarShowroomInventory : MetroWidget
{
    /// <summary>
    /// Slot state keyed by BodyID, filled in Setup.
    /// </summary>
    private Dictionary<string, Body> _bodies;
    private bool _showBodyInfo;

    public static WidgetCarShowroomInventory Create()
    {
        var go = new GameObject("WidgetCarShowroomInventory");
        return go.AddComponent<WidgetCarShowroomInventory>().Setup(true, null);
    }

    public static WidgetCarShowroomInventory Create(ShowroomInventory cars)
    {
        var go = new GameObject("WidgetCarShowroomInventory");
        return go.AddComponent<WidgetCarShowroomInventory>().Setup(false, cars);
    }

    /// <summary>
    /// Subscribed only while enabled, so a disabled widget ignores thumbnail events.
    /// </summary>
    private void OnEnable()
    {
        GameEvents.BodyThumbnailCreatedEvent += OnBodyThumbnailCreated;
    }

    private void OnDisable()
    {
        GameEvents.BodyThumbnailCreatedEvent -= OnBodyThumbnailCreated;
    }

    /// <summary>
    /// Replaces a body button with one that shows its thumbnail once it exists. A slot that shows
    /// a car button or the empty placeholder is left as it is.
    /// </summary>
    private void OnBodyThumbnailCreated(BodyConfig bc)
    {
        if(_bodies != null && _bodies.ContainsKey(bc.BodyID) && _bodies[bc.BodyID].Car == null && _bodies[bc.BodyID].Encountered)
        {
            var body = _bodies[bc.BodyID];
            var btn = CreateBodyButton(bc);
            body.Widget.Replace(btn).Destroy();
            body.Widget = btn;
        }
    }

    public WidgetCarShowroomInventory Setup(bool showBodyInfo, ShowroomInventory cars)
    {
        _showBodyInfo = showBodyInfo;
        _bodies = new Dictionary<string, Body>();

        // The ranked order sets the slot order in the grid.
        var configs = Databases.BodyDB.GetConfigsRanked();
        configs.RemoveAll(b => b.Category == BodyCategory.garage);
        var nbCols = 5;
        // For example, 23 configs give ceil(4.6) = 5 rows.
        var nbRows = Mathf.CeilToInt((float)(configs.Count) / (float) nbCols);

        var viewport = MetroViewport.Create(14);
        viewport.SetPadding(0.1f, 0.075f);
        Add(viewport);

        var slider = MetroSlider.Create(Direction.vertical, 5);
        viewport.Add(slider);

        var grid = MetroGrid.Create(nbCols, nbRows);
        grid.SetFixedSize(MenuSkin.CarWidgetFixedHeight * nbRows);
        slider.Add(grid);

        foreach (var bc in configs)
        {
            var b = new Body();
            b.Config = bc;
            b.Car = null;

            // at first display an empty button
            var btn = MetroButton.Create(MetroStyle.Transparent);
            btn.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9EmptySlot));
            btn.AddPressedBackground(new MetroBackgroundSlice9(MenuSkin.Slice9EmptySlotPressed));
            btn.SetPadding(0.1f);
            btn.Add(MetroIcon.Create(MenuSpriteID.ICONEMPTY));

            b.Widget = btn;
            grid.Add(b.Widget);
            _bodies.Add(bc.BodyID, b);
        }

        RefreshInventory(cars);

        return this;
    }

    /// <summary>
    /// Bodies that match neither branch keep their current widget. Encountered is set only on the
    /// body-button path.
    /// </summary>
    IEnumerator RefreshInventoryCR(ShowroomInventory cars)
    {
        var carManager = AutoSingleton<CarManager>.Instance;
        int count = 0;
        
        foreach (var b in _bodies.Values)
        {
            var car = cars == null ? carManager.GetShowroomCar(b.Config) : cars.Get(b.Config);
            var hasEncountered = cars == null ? carManager.HasEncountered(b.Config) : cars.HasEncountered(b.Config);;

            if (hasEncountered && car == null) // not preordered but encountered, display a white button
            {
                var btn = CreateBodyButton(b.Config);
                b.Widget.Replace(btn).Destroy();
                b.Widget = btn;
                b.Car = null;
                b.Encountered = true;
            }
            else if (car != null) // preordered, display button with level
            {
                var btn = CreateCarButton(car);
                b.Widget.Replace(btn).Destroy();
                b.Widget = btn;
                b.Car = car;
            }

            count++;
            // Yields every 5 bodies to spread widget creation over frames. With 23 bodies it
            // yields after the 5th, 10th, 15th and 20th.
            if ((count % 5) == 0)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// The thumbnail is drawn in black. When no thumbnail exists yet, the button requests one and
    /// shows a placeholder icon, and OnBodyThumbnailCreated rebuilds the button later. A click
    /// opens body info only when _showBodyInfo is true.
    /// </summary>
    private MetroButton CreateBodyButton(BodyConfig bc)
    {
        Color chassisColor = Color.black;
        var btn = MetroButton.Create(MetroStyle.Transparent);
        btn.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9EmptySlot));
        btn.AddPressedBackground(new MetroBackgroundSlice9(MenuSkin.Slice9EmptySlotPressed));
        btn.SetPadding(0.1f);

        btn.OnButtonClicked += () =>
        {
            if (_showBodyInfo) MenuContainer.Instance.AddContent(MenuShowroomInfo.Create(bc), WidgetTabsBar.Tabs.none, true);
        };

        var thumb = CarThumbnailManager.GetThumbnail(bc);
        if (thumb != null)
        {
            var icon = MetroPng.CreateFromTexture(thumb);
            icon.SetScale(0.4f);
            icon.SetOffset(new Vector3(0, -.05f, 0));
            icon.SetColor(chassisColor);
            btn.Add(icon);
        } else
        {
            AutoSingleton<CarThumbnailManager>.Instance.CreateCarThumbnail(bc);
            btn.Add(MetroIcon.Create(MenuSpriteID.ICONEMPTYSLOT));
        }
        return btn;
    }

    private MetroButton CreateCarButton(CarProfile car)
    {
        var btn = WidgetButtonCar.Create(car);
        btn.ClearOverlay();
        btn.ShowBottomInfo(WidgetCar.BottomInfo.Value);
        btn.SetPadding(0.1f);
        // The car counts as the player's own when its UID matches the player's showroom car for
        // that body, and then the own info menu opens. Otherwise the friends menu opens, with
        // Parent cast to MenuFriendsShowroom, which is null if the cast fails.
        btn.OnButtonClicked += () =>
        {
            var carManager = AutoSingleton<CarManager>.Instance;

            CarProfile playerCar = carManager.GetShowroomCar(car.GetBodyConfig());

            if (playerCar != null && playerCar.GetUID().Equals(car.GetUID()))
            {
                MenuContainer.Instance.AddContent(MenuShowroomInfo.Create(car), WidgetTabsBar.Tabs.none, true);
            }
            else
            {
                //player is using a friends showroom
                MenuContainer.Instance.AddContent(MenuFriendsShowroomInfo.Create(car, Parent as MenuFriendsShowroom), 
                    WidgetTabsBar.Tabs.museum, false);
            }
        };

        return btn;
    }

    /// <summary>
    /// Starts a new coroutine on each call, and earlier ones are not stopped.
    /// </summary>
    public void RefreshInventory(ShowroomInventory cars)
    {
        StartCoroutine(RefreshInventoryCR(cars));
    }

    /// <summary>
    /// Car is set only while a car button fills the slot, and Widget is whatever the slot shows
    /// now.
    /// </summary>
    private class Body
    {
        public BodyConfig Config;
        public MetroWidget Widget;
        public CarProfile Car;
        public bool Encountered;
    }
}
