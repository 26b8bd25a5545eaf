/*
 * Shows the current missions in a viewport, or a tilted no-missions notice with a timer when there
 * are none. Setup builds the panel with a spacer as a container and fills it through
 * UpdateContent. UpdateContent clears that container and adds either a mission slider or the
 * notice. Content is rebuilt when missions are refilled, when a mission widget reports it is
 * empty, and on Refresh after missions changed while the page was inactive.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuMissions : MenuContent
{
    public static MenuMissions Create()
    {
        GameObject go = new GameObject("MenuMissions");
        return go.AddComponent<MenuMissions>().Setup();
    }

    private MetroWidget _content;

    /// <summary>
    /// Set when missions change while the page is inactive. Refresh clears it and rebuilds once.
    /// </summary>
    private bool _dirty;

    public override MetroWidget Navigation()
    {
        // The header timer's condition is true only while there are current missions.
        WidgetTimerMission timer = WidgetTimerMission.Create(
            new MetroStyleHeaderInfo(MenuSkin.FontSmall),
            "txt_menuMissionsExpires",
            10,
            () => AutoSingleton<MissionsManager>.Instance.GetCurrentMissionsCount() > 0);
        timer.SetPadding(0);

        return TitleWithBackButton("txt_menuMissionTitle", timer);
    }

    public override void OnBackButton()
    {
        MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.garage);
    }

    #region Hooks

    void OnEnable()
    {
        GameEvents.MissionRefilledEvent += OnMissionRefilled;
        AutoSingleton<GameStateLocalManager>.Instance.State.Profile.Missions.AddChangeListener(OnMissionsChange);
    }

    void OnDisable()
    {
        GameEvents.MissionRefilledEvent -= OnMissionRefilled;
        if(AutoSingleton<GameStateLocalManager>.IsCreated())
        {
            AutoSingleton<GameStateLocalManager>.Instance.State.Profile.Missions.RemoveChangeListener(OnMissionsChange);
        }
    }

    private void OnMissionRefilled()
    {
        UpdateContent();
    }

    /// <summary>
    /// Changes while the page is active are not applied here. Only an inactive page marks itself
    /// for a rebuild on its next Refresh.
    /// </summary>
    private void OnMissionsChange(MissionsProfile missions, object context)
    {
        if(!IsActive())
        {
            _dirty = true;
        }
    }

    public override void Refresh()
    {
        base.Refresh();

        if(_dirty)
        {
            _dirty = false;
            UpdateContent();
        }
    }

    #endregion

    public MenuMissions Setup()
    {
        // Create root layout
        var rootLayout = MetroLayout.Create(Direction.vertical);
        Add(rootLayout);

        MetroLayout backgroundLayout = MetroLayout.Create(Direction.vertical);
        backgroundLayout.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Header));
        backgroundLayout.SetPadding(0.05f, 0f);
        rootLayout.Add(backgroundLayout);

        rootLayout.Add(MetroSpacer.Create().SetFixedSize(0.1f));

        // Add missions panel
        backgroundLayout.Add(CreateMissionsSlider());

        UpdateContent();

        return this;
    }

    private MetroWidget CreateMissionsSlider()
    {
        const int viewportLayer = 14;
        MetroViewport viewport = MetroViewport.Create(viewportLayer);
        viewport.SetPadding(0, 0.075f);
        // This spacer is the container that UpdateContent clears and refills. It must exist before
        // the first UpdateContent call in Setup.
        _content = MetroSpacer.Create();
        viewport.Add(_content);

        return viewport;
    }

    private void UpdateContent()
    {
        _content.Clear();

        bool hasMission = AutoSingleton<MissionsManager>.Instance.GetCurrentMissionsCount() > 0;

        if(hasMission)
        {
            var missionSlider = CreateMissionSlider();
            _content.Add(missionSlider);
        }
        else
        {
            var emptyMissionsWidget = CreateNoMissionsWidget();
            _content.Add(emptyMissionsWidget);
        }

        // The container is reflowed after its child is swapped, then visibility is refreshed so
        // the new widgets show.
        _content.Reflow();

        RefreshVisibility();
    }

    private MetroSlider CreateMissionSlider()
    {
        MetroSlider slider = MetroSlider.Create(Direction.vertical, 5, false);

        // Every mission widget shares this callback, so an emptied widget rebuilds the whole list.
        // If no missions remain, the rebuild falls back to the notice.
        System.Action onEmpty = () =>
        {
            UpdateContent();
        };

        IEnumerable<Mission> missions = AutoSingleton<MissionsManager>.Instance.GetCurrentMissions();

        foreach(var mission in missions)
        {
            var missionWidget = WidgetMission.Create(mission, onEmpty);
            slider.Add(missionWidget);
        }


        return slider;
    }

    private MetroWidget CreateNoMissionsWidget()
    {
        var widgetLayout = MetroLayout.Create(MetroStyle.FramedLayout, Direction.vertical);
        widgetLayout.Add(MetroSpacer.Create());

        var title = MetroLabel.Create(new MetroStyleCarButtonOverlay(), "txt_menuMissionsNoMissions");
        title.SetFont(MenuSkin.FontBig);
        title.SetFixedSize(1f);
        title.SetPadding(1.5f, 0);
        title.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9TextTag));
        widgetLayout.Add(title);

        // The description is a timer widget whose condition is always true.
        var desc = WidgetTimerMission.Create(new MetroStyleCarButtonOverlay(), "txt_menuMissionsNoMissionsDescription", 60, () => true);
        widgetLayout.Add(desc);
        desc.SetPadding(1.5f, 0);
        desc.SetFixedSize(1.5f);
        desc.SetFont(MenuSkin.FontDefault);
        desc.AlignmentOffset += 0.2f;

        widgetLayout.Add(MetroSpacer.Create());

        // Both the title and the description are tilted 10 degrees about the z axis.
        title.transform.localRotation = Quaternion.Euler(new Vector3(0,0,10));
        desc.transform.localRotation = Quaternion.Euler(new Vector3(0,0,10));

        return widgetLayout;
    }
}
