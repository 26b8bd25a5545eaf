using UnityEngine;

public class MenuCredits : MenuContent
{
    public static MenuCredits Create()
    {
        GameObject gameObject = new GameObject("MenuCredits");
        return (MenuCredits)gameObject.AddComponent<MenuCredits>().Setup();
    }

    public override MetroWidget Navigation()
    {
        return TitleWithBackButton("txt_navigationCredits");
    }

    public override void OnBackButton()
    {
        // Going back only switches tabs; no new settings screen is added, unlike the cloud
        // settings screen.
        MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.options);
    }

    private MenuCredits Setup()
    {
        MetroLayout metroLayout = MetroLayout.Create(Direction.vertical);
        Add(metroLayout);
        MetroLayout metroLayout2 = MetroLayout.Create(Direction.vertical);
        metroLayout2.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Header));
        metroLayout2.SetPadding(0.1f, 0f);
        metroLayout.Add(metroLayout2);
        metroLayout.Add(MetroSpacer.Create().SetFixedSize(0.1f));
        // The viewport scrolls the credits inside the framed header panel.
        MetroViewport metroViewport = MetroViewport.Create(13);
        metroViewport.SetPadding(0.07f);
        metroLayout2.Add(metroViewport);
        // Credits are sized from half the screen height, so their length follows the device
        // resolution.
        MetroWidget w = WidgetCredits.Create(PrefabSingleton<CameraGUI>.Instance.HalfScreenHeight);
        metroViewport.Add(w);
        return this;
    }
}
