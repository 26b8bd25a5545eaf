using System.Collections.Generic;

/// <summary>
/// The tabbed menu page: status bar, the current content's navigation bar, the content and the tabs bar.
/// The shown tab keeps its page, hidden under other contents; another tab gets its page built anew, also
/// when a content names it. Other contents are inactive when left and destroyed when the tab changes (or
/// at once when AddContent is told so).
/// </summary>
public class MenuContainer : MetroMenuPage
{
    private const float StatusBarSize = 0.75f;
    private const float TabsBarSize = 0.7f;

    public static MenuContainer Instance { get; private set; }

    private MetroLayout _main;
    private MenuStatusBar _statusBar;
    private MetroWidget _navigation;
    private MetroSpacer _contentZone;
    private WidgetTabsBar _tabsBar;
    private MenuContent _current;
    private WidgetTabsBar.Tabs _tab;
    private MenuContent _tabPage;
    private readonly List<MenuContent> _contents = new List<MenuContent>();

    public bool TutorialMode { get; private set; }

    public static bool IsInstantiated()
    {
        return Instance != null;
    }

    protected override void OnAwake()
    {
        Instance = this;
        base.OnAwake();
    }

    protected override void Cleanup()
    {
        if (Instance == this)
        {
            Instance = null;
        }
        base.Cleanup();
    }

    public MenuContainer Setup()
    {
        _main = MetroLayout.Create(Direction.vertical);
        Add(_main);

        _statusBar = MenuStatusBar.Create(true);
        _statusBar.SetFixedSize(StatusBarSize);
        _main.Add(_statusBar);

        _contentZone = MetroSpacer.Create();
        _main.Add(_contentZone);

        _tabsBar = WidgetTabsBar.Create(OnTabClicked);
        _tabsBar.SetFixedSize(TabsBarSize);
        _main.Add(_tabsBar);

        ChangeTab(WidgetTabsBar.Tabs.garage);
        return this;
    }

    private void OnTabClicked(WidgetTabsBar.Tabs tab)
    {
        if (tab == WidgetTabsBar.Tabs.museum || tab == WidgetTabsBar.Tabs.events)
        {
            TutorialType tutorial = tab == WidgetTabsBar.Tabs.museum ? TutorialType.showroom : TutorialType.events;
            AutoSingleton<TutorialManager>.Instance.MaybeShowTutorial(tutorial, shown => ChangeTab(tab));
        }
        else
        {
            ChangeTab(tab);
        }
    }

    public MenuContent GetCurrentContent()
    {
        return _current;
    }

    /// <summary>
    /// Shows the tab's page and destroys every other content, the page of another tab too.
    /// </summary>
    public void ChangeTab(WidgetTabsBar.Tabs tab)
    {
        if (tab != _tab && _tabPage != null)
        {
            _contents.Add(_tabPage);
            _tabPage = null;
        }
        // The stacked contents are left first, so what they hand back as they go (OnDisable) is back
        // before the tab page shows.
        foreach (MenuContent content in _contents)
        {
            if (content != null)
            {
                content.gameObject.SetActive(false);
                content.Destroy();
            }
        }
        if (_tabPage == null)
        {
            _tab = tab;
            _tabPage = WidgetTabsBar.CreatePage(tab);
        }
        if (_current != _tabPage)
        {
            _current = null;
        }
        _contents.Clear();
        AddContent(_tabPage, tab);
    }

    /// <summary>
    /// Shows content in place of the current one, which is destroyed when destroyPrevious is set (the tab
    /// page is only hidden), else left inactive until shown again or the tab changes. Content of another
    /// tab is shown over that tab's page.
    /// </summary>
    public void AddContent(MenuContent content, WidgetTabsBar.Tabs tab, bool destroyPrevious = false)
    {
        if (tab != WidgetTabsBar.Tabs.none && tab != _tab)
        {
            ChangeTab(tab);
        }
        if (_current != null && _current != content)
        {
            if (destroyPrevious && _contents.Remove(_current))
            {
                _current.Destroy();
            }
            else
            {
                _current.ChangeVisibility(false);
                if (_current != _tabPage)
                {
                    _current.gameObject.SetActive(false);
                }
            }
        }

        _current = content;
        if (content != _tabPage && !_contents.Contains(content))
        {
            _contents.Add(content);
        }
        if (content.Parent != _contentZone)
        {
            _contentZone.Add(content);
        }
        content.gameObject.SetActive(true);
        content.ChangeVisibility(true);

        if (tab != WidgetTabsBar.Tabs.none)
        {
            _tabsBar.Select(tab);
        }
        UpdateNavigation();
    }

    /// <summary>
    /// Rebuilds the navigation bar from the current content.
    /// </summary>
    public void UpdateNavigation()
    {
        if (_navigation != null)
        {
            _navigation.Destroy();
        }
        _navigation = _current == null ? null : _current.Navigation();
        if (_navigation != null)
        {
            _main.Insert(1, _navigation);
        }
        Reflow();
    }

    /// <summary>
    /// In tutorial mode the tabs and the status bar's shortcuts don't take taps.
    /// </summary>
    public void SetTutorialMode(bool tutorialMode)
    {
        TutorialMode = tutorialMode;
        _tabsBar.SetEnabled(!tutorialMode);
        _statusBar.SetEnableClick(!tutorialMode);
    }
}
