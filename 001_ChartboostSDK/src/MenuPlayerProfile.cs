/// <summary>
/// Builds a full-screen page with a background, a status bar and a content column of weighted
/// spacers above a row holding a back button. The page holds no state of its own, and pressing the
/// back button pops the top page off the menu stack.
/// </summary>
public class MenuPlayerProfile : MetroMenuPage
{
    public MenuPlayerProfile() { }

    public MenuPlayerProfile Setup(string valnevexID, CarInventory carInventory)
    {
        AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9MenuBackground));

        // Main layout.
        MetroLayout main = MetroLayout.Create(Direction.vertical);
        Add(main);

        // Setup status bar.
        MenuStatusBar statusBar = MenuStatusBar.Create(true);
        main.Add(statusBar);

        // Content layout.
        MetroLayout content = MetroLayout.Create(Direction.vertical);
        // The masses are relative weights: content takes 14 shares against the status bar, and the
        // back-button row takes 25 against the spacers of 3 and 48.
        content.SetMass(14);
        main.Add(content);

        // Top spacer: 3!
        content.Add(MetroSpacer.Create(3));

        content.Add(MetroSpacer.Create(48));

        // Close layout.
        MetroLayout left = MetroLayout.Create(Direction.horizontal);
        left.SetMass(25);
        content.Add(left);

        // Setup close button.
        MetroButton goback = MetroButton.Create(
            new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontDefault));
        goback.OnButtonClicked += delegate
        {
            AutoSingleton<MetroMenuStack>.Instance.Pop();
        };
        goback.Add(MetroIcon.Create(MenuSpriteID.ICONBACKARROW));
        left.Add(goback);
        left.Add(MetroSpacer.Create(5));

        return this;
    }
}
