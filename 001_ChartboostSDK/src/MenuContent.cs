using UnityEngine;

/// <summary>
/// A page shown inside MenuContainer: it gives the navigation bar above it and answers the back button.
/// </summary>
public abstract class MenuContent : MetroWidget
{
    private const float NavigationSize = 0.7f;

    public abstract MetroWidget Navigation();

    public abstract void OnBackButton();

    public virtual string GetAnalyticsDescription()
    {
        return name;
    }

    /// <summary>
    /// A navigation bar with the title and, when given, a widget on its right.
    /// </summary>
    protected MetroWidget Title(string title, MetroWidget right = null)
    {
        return NavigationBar(null, title, right, null);
    }

    /// <summary>
    /// A navigation bar with a back button (also the Escape key) that calls OnBackButton.
    /// </summary>
    protected MetroWidget TitleWithBackButton(string title, MetroWidget right = null, MetroFont navigationSkin = null)
    {
        MetroButton back = MetroButton.Create(MetroStyle.HeaderBack);
        back.Add(MetroIcon.Create(MenuSpriteID.ICONBACKARROW));
        back.AddSpecialKey(KeyCode.Escape);
        back.OnButtonClicked += OnBackButton;
        return NavigationBar(back, title, right, navigationSkin);
    }

    private static MetroWidget NavigationBar(MetroButton back, string title, MetroWidget right, MetroFont font)
    {
        MetroLayout bar = MetroLayout.Create(MetroStyle.NavigationBar, Direction.horizontal);
        bar.SetFixedSize(NavigationSize);
        bar.Add(back != null ? (MetroWidget)back : MetroSpacer.Create());

        MetroLabel label = MetroLabel.Create(MetroStyle.Header, title);
        if (font != null)
        {
            label.SetFont(font);
        }
        bar.Add(label.SetMass(4f));

        bar.Add(right ?? MetroSpacer.Create());
        return bar;
    }
}
