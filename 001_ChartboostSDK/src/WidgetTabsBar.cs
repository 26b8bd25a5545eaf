/*
 * The bottom tab bar. Create makes one button for each tab in Order; each button calls
 * onTabClicked with its own tab. The buttons are kept in _buttons, keyed by tab, so Select can
 * restyle them and SetEnabled can toggle them all. CreatePage and Icon map a tab to its page and
 * its sprite.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The menu's tab buttons at the bottom of MenuContainer; each tab builds its page with that page's Create().
/// </summary>
public class WidgetTabsBar : MetroLayout
{
    public enum Tabs
    {
        garage,
        museum,
        events,
        shop,
        options,
        none,
        /// <summary>
        /// showroom has the same value as museum, so either name gets the museum button, page and
        /// icon.
        /// </summary>
        showroom = museum,
    }

    /// <summary>
    /// none is not listed, so it gets no button; Select(Tabs.none) leaves every button in the plain
    /// tab style.
    /// </summary>
    private static readonly Tabs[] Order = { Tabs.garage, Tabs.museum, Tabs.events, Tabs.shop, Tabs.options };

    private readonly Dictionary<Tabs, MetroButton> _buttons = new Dictionary<Tabs, MetroButton>();

    public static WidgetTabsBar Create(Action<Tabs> onTabClicked)
    {
        WidgetTabsBar bar = new UnityEngine.GameObject("WidgetTabsBar").AddComponent<WidgetTabsBar>();
        bar._direction = Direction.horizontal;
        bar.ChangeStyle(MetroStyle.Default);
        foreach (Tabs tab in Order)
        {
            // The label key is built from the tab's name with its first letter in upper case, e.g.
            // garage gives "txt_navigationGarage".
            MetroButton button = WidgetIconButtonVertical.Create(MetroStyle.Tab, "txt_navigation" + StringUtil.UppercaseFirst(tab.ToString()), Icon(tab), 1f);
            // Each lambda captures the loop's tab for that pass, so every button reports its own
            // tab.
            button.OnButtonClicked += () => onTabClicked(tab);
            bar.Add(button);
            bar._buttons[tab] = button;
        }
        return bar;
    }

    public static MenuContent CreatePage(Tabs tab)
    {
        switch (tab)
        {
            case Tabs.museum: return MenuShowroom.Create();
            case Tabs.events: return MenuEvents.Create();
            case Tabs.shop: return MenuShop.Create();
            case Tabs.options: return MenuOptions.Create();
            // The default case covers garage and none, so asking for none builds the garage page.
            default: return MenuGarage.Create();
        }
    }

    private static string Icon(Tabs tab)
    {
        switch (tab)
        {
            case Tabs.museum: return MenuSpriteID.ICONSTARTAG;
            case Tabs.events: return MenuSpriteID.ICONEVENTS;
            case Tabs.shop: return MenuSpriteID.ICONSTORE;
            case Tabs.options: return MenuSpriteID.ICONOPTIONS;
            // garage, and any tab not listed above, gets the car-menu icon.
            default: return MenuSpriteID.ICONCARMENU;
        }
    }

    public void Select(Tabs tab)
    {
        foreach (KeyValuePair<Tabs, MetroButton> pair in _buttons)
        {
            pair.Value.ChangeStyle(pair.Key == tab ? MetroStyle.TabSelected : MetroStyle.Tab);
        }
    }

    public void SetEnabled(bool enabled)
    {
        foreach (MetroButton button in _buttons.Values)
        {
            button.enabled = enabled;
        }
    }
}
