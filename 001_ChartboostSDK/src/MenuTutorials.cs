/*
 * Builds an options page whose content is a header-framed column holding a scrolling viewport, and
 * fills the viewport's slider with the replay buttons the tutorial manager returns. Create makes
 * the GameObject and runs Setup once; Navigation gives a titled bar whose back button returns to
 * the options tab.
 */
using System;
using UnityEngine;

/// <summary>
/// Options page listing a replay button for every tutorial that offers one.
/// </summary>
public class MenuTutorials : MenuContent
{
    public static MenuTutorials Create()
    {
        GameObject go = new GameObject("MenuTutorials");
        return go.AddComponent<MenuTutorials>().Setup();
    }

    public override MetroWidget Navigation()
    {
        return TitleWithBackButton("txt_menuTutorials");
    }

    public override void OnBackButton()
    {
        MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.options);
    }

    private MenuTutorials Setup()
    {
        MetroLayout rootLayout = MetroLayout.Create(Direction.vertical);
        Add(rootLayout);

        MetroLayout layout = MetroLayout.Create(Direction.vertical);
        layout.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Header));
        layout.SetPadding(0.1f, 0);
        rootLayout.Add(layout);
        rootLayout.Add(MetroSpacer.Create().SetFixedSize(0.1f));

        MetroViewport viewport = MetroViewport.Create(14);
        viewport.SetPadding(0, 0.075f);
        layout.Add(viewport);

        MetroSlider slider = MetroSlider.Create(Direction.vertical, 8.5f, false);
        viewport.Add(slider);

        // Each value of TutorialType is asked for in enum order; a null answer means that tutorial
        // has no replay button, and it is left out.
        foreach (TutorialType tt in Enum.GetValues(typeof(TutorialType)))
        {
            MetroButton button = AutoSingleton<TutorialManager>.Instance.GetTutorialButton(tt);
            if (button != null)
            {
                slider.Add(button);
            }
        }
        return this;
    }
}
