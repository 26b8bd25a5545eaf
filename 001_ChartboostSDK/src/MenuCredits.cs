/*
 * Builds the credits screen: a framed header panel containing a scrollable viewport with the
 * credits widget, and a small spacer below it. Back only switches to the options tab and pushes no
 * new menu.
 */
using UnityEngine;

public class MenuCredits : MenuContent
{
    public static MenuCredits Create()
    {
        GameObject gameObject = new GameObject("MenuCredits");
        return gameObject.AddComponent<MenuCredits>().Setup();
    }

    public override MetroWidget Navigation()
    {
        return TitleWithBackButton("txt_navigationCredits");
    }

    public override void OnBackButton()
    {
        MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.options);
    }

    private MenuCredits Setup()
    {
        MetroLayout metroLayout = MetroLayout.Create(Direction.vertical);
        Add(metroLayout);
        MetroLayout headerPanel = MetroLayout.Create(Direction.vertical);
        // The nine-slice header skin is the frame drawn around the viewport.
        headerPanel.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Header));
        headerPanel.SetPadding(0.1f, 0f);
        metroLayout.Add(headerPanel);
        metroLayout.Add(MetroSpacer.Create().SetFixedSize(0.1f));
        MetroViewport metroViewport = MetroViewport.Create(13);
        metroViewport.SetPadding(0.07f);
        headerPanel.Add(metroViewport);
        // The credits widget is sized from half of the GUI camera's screen height.
        MetroWidget credits = WidgetCredits.Create(PrefabSingleton<CameraGUI>.Instance.HalfScreenHeight);
        metroViewport.Add(credits);
        return this;
    }
}
