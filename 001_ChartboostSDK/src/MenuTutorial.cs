/*
 * Builds a vertical page of a title, a stage, a description and a continue button, then shows the
 * entries of Steps one at a time. Each step's prefab supplies its own title, description and
 * visual; OnNext moves through the list and then hands over to the tutorial manager.
 */
using UnityEngine;

/// <summary>
/// Page of the "Tutorial" scene: shows each controls demo with its title and description; after
/// the last one the game tutorial starts, or the menu comes back when it is already done.
/// </summary>
public class MenuTutorial : MetroMenuPage
{
    private static readonly string[] Steps = { "TutorialVisualControls", "TutorialVisualSlam" };

    private int _step;
    private MetroLabel _title;
    private MetroSpacer _stage;
    private MetroLabel _description;

    protected override void OnAwake()
    {
        base.OnAwake();
        AddBackground(new MetroBackgroundSolid(MenuSkin.ColorBackgroundDefault));

        MetroLayout main = MetroLayout.Create(Direction.vertical);
        main.SetPadding(0.3f);
        Add(main);

        _title = MetroLabel.Create(MetroStyle.Title, string.Empty);
        _title.SetFixedSize(1f);
        main.Add(_title);

        _stage = MetroSpacer.Create(4f);
        main.Add(_stage);

        _description = MetroLabel.Create(new MetroStyleParagraph(MenuSkin.ColorBrown), string.Empty);
        _description.SetFixedSize(1.5f);
        main.Add(_description);

        MetroButton next = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonYellow, MenuSkin.FontBig), "txt_continue");
        next.SetPadding(1.5f, 0.1f);
        next.SetFixedSize(1.2f);
        next.OnButtonClicked += OnNext;
        main.Add(next);

        ShowStep();
    }

    private void ShowStep()
    {
        // The instance, not the prefab, is placed on the stage, because MetroIcon.Create takes
        // this object as its content and parents it under the icon.
        GameObject go = Instantiate(Resources.Load<GameObject>(Steps[_step]));
        TutorialVisual visual = go.GetComponent<TutorialVisual>();
        _title.SetText(visual.GetTitle());
        _description.SetText(StringWrappingExtension.Wrap(visual.GetDescription().Localize(), 36));
        _stage.Clear();
        _stage.Add(MetroIcon.Create(go, 1f));
    }

    private void OnNext()
    {
        // With two steps, clicks move _step to 1 (the second visual shows), then to 2 (the
        // hand-over below runs), then to 3 and beyond, which return at once so extra clicks do not
        // start the hand-over again.
        _step++;
        if (_step < Steps.Length)
        {
            ShowStep();
            return;
        }
        if (_step > Steps.Length)
        {
            return;
        }
        AutoSingleton<TutorialManager>.Instance.MaybeShowTutorial(TutorialType.game, shown =>
        {
            AutoSingleton<LoadingManager>.Instance.Load(new LoadConfigMenu(() => MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.options)));
        }, false);
    }
}
