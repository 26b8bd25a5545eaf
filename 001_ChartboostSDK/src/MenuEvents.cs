/*
 * Lists game-mode events in sections (unclaimed rewards, registered, available, upcoming,
 * finished), or a no-events panel when offline. While enabled, it listens for online status and
 * for changes to the current and finished event collections. Each change calls UpdateContent,
 * which rebuilds only when either collection's hash differs from the cached one or the update is
 * forced. An expiring event widget starts one refresh coroutine that syncs the remote state twice,
 * and the sync callbacks re-enter UpdateContent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuEvents : MenuContent
{
	private MetroWidget _content;
	/// <summary>
	/// Hashes of the current and finished events at the last online rebuild; both are zero after an
	/// offline rebuild.
	/// </summary>
	private int _cachedEventsHash;
	private int _cachedFinishedHash;
	/// <summary>
	/// Set while a refresh coroutine is pending, so several expiring widgets start only one; each
	/// change callback clears it.
	/// </summary>
	private bool _updating;

	public MenuEvents()
		: base()
	{
	}

	public static MenuEvents Create()
	{
		GameObject go = new GameObject("MenuEvents");
		return go.AddComponent<MenuEvents>().Setup();
	}

	public override MetroWidget Navigation()
	{
		return TitleWithBackButton("txt_navigationEvents");
	}

	public override void OnBackButton()
	{
		MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.garage);
	}

	void OnEnable()
	{
		// AddComponent runs OnEnable before Setup, so these listeners can fire before _content
		// exists; UpdateContent checks _content for null for that reason.
		AutoSingleton<BackendApiClient>.Instance.AddOnlineListener(OnOnlineStatusChanged);
		AutoSingleton<GameStateRemoteSyncManager>.Instance.State.GameModeEvents.AddChangeListener(OnGameModeChange);
		AutoSingleton<GameStateRemoteSyncManager>.Instance.State.FinishedGameModeEvents.AddChangeListener(OnFinishedGameModeChange);
	}

	void OnDisable()
	{
		if (AutoSingleton<GameStateRemoteSyncManager>.IsCreated())
		{
			AutoSingleton<GameStateRemoteSyncManager>.Instance.State.GameModeEvents.RemoveChangeListener(OnGameModeChange);
			AutoSingleton<GameStateRemoteSyncManager>.Instance.State.FinishedGameModeEvents.RemoveChangeListener(OnFinishedGameModeChange);
		}

		if (AutoSingleton<BackendApiClient>.IsCreated())
		{
			AutoSingleton<BackendApiClient>.Instance.RemoveOnlineListener(OnOnlineStatusChanged);
		}
	}

	public MenuEvents Setup()
	{

		_cachedEventsHash = 0;
		_cachedFinishedHash = 0;

		MetroLayout layout = MetroLayout.Create(Direction.vertical);
		Add(layout);

		MetroLayout eventList = MetroLayout.Create(Direction.vertical);
		eventList.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Header));
		eventList.SetPadding(0.05f, 0);
		layout.Add(eventList);

		layout.Add(MetroSpacer.Create().SetFixedSize(0.1f));

		// CreateEventsSlider creates _content, which UpdateContent needs; the update is forced so
		// it does not rely on the zeroed hashes.
		eventList.Add(CreateEventsSlider());
		UpdateContent(true);
		return this;
	}

	void OnOnlineStatusChanged(OnlineStatusChangeEvent onlineStatusEvent)
	{
		// Forced because online status can flip while both hashes stay the same.
		UpdateContent(true);
	}

	void OnGameModeChange(GameModeEvents gmes, object context)
	{
		// Clearing the flag lets a later expiry start a new refresh.
		_updating = false;
		UpdateContent(false);
	}

	void OnFinishedGameModeChange(FinishedGameModeEvents fgmes, object context)
	{
		_updating = false;
		UpdateContent(false);
	}


	private void OnEventExpired()
	{
		if (!_updating)
		{
			_updating = true;
			StartCoroutine(RefreshCR());
		}
	}

	/// <summary>
	/// Syncs at once, waits the configured refresh time (10 seconds by default), then syncs again;
	/// each completed sync goes through OnGameModeChange.
	/// </summary>
	IEnumerator RefreshCR()
	{
		AutoSingleton<GameStateRemoteSyncManager>.Instance.ForceSync(() => OnGameModeChange(null, null));
		yield return new WaitForSeconds(Databases.KeyValueDB.Get(KeyValues.EVENTS_REWARDS_REFRESH_TIME, 10f));
		AutoSingleton<GameStateRemoteSyncManager>.Instance.ForceSync(() => OnGameModeChange(null, null));
	}

	private MetroWidget CreateEventsSlider()
	{
		MetroViewport viewport = MetroViewport.Create(14);
		viewport.SetPadding(0, 0.075f);
		_content = MetroSpacer.Create();
		viewport.Add(_content);

		return viewport;
	}

	private void UpdateContent(bool forceUpdate)
	{
		if (_content != null)
		{
			int eventsHash = AutoSingleton<GameStateRemoteSyncManager>.Instance.State.GetGameModeEventsHashCode();
			int finishedEventsHash = AutoSingleton<GameStateRemoteSyncManager>.Instance.State.GetFinishedGameModeEventsHashCode();

			if (eventsHash != _cachedEventsHash || finishedEventsHash != _cachedFinishedHash || forceUpdate)
			{
				_content.Clear();
				if (AutoSingleton<BackendApiClient>.Instance.IsOnline())
				{
					_cachedEventsHash = eventsHash;
					_cachedFinishedHash = finishedEventsHash;

					_content.Add(CreateEventSlider());
				}
				else
				{
					// Zeroed hashes make the next non-forced update rebuild once the hashes are
					// read again.
					_cachedEventsHash = 0;
					_cachedFinishedHash = 0;

					_content.Add(CreateNoEventsWidget());
				}

				_content.Reflow();
				RefreshVisibility();
			}
		}
	}

	/// <summary>
	/// Builds up to five sections in a fixed order, each added only when it holds at least one
	/// widget. An event appears only if it has a group and its mode config is listed.
	/// </summary>
	private MetroSlider CreateEventSlider()
	{
		MetroSlider slider = MetroSlider.Create(Direction.vertical, 8.5f, false);
		MetroLayout pendingLayout = MetroLayout.Create(Direction.vertical);
		List<GameModeEvent> finishedEvents = new List<GameModeEvent>(AutoSingleton<GameStateRemoteSyncManager>.Instance.State.FinishedGameModeEvents.Values);
		// Ordered by end time, latest first; the same list feeds both the rewards section and the
		// finished section.
		finishedEvents.Sort((x, y) => y.EndTime.CompareTo(x.EndTime));
		foreach (GameModeEvent eventInfo in finishedEvents)
		{
			if (eventInfo.Group != null && AutoSingleton<GameStateRemoteSyncManager>.Instance.State.FinishedGameModeEvents.GetPendingReward(eventInfo.EventID) != null)
			{
				GameModeConfig gameMode = Databases.GameModeDB.GetConfig(eventInfo.ModeID);
				if (gameMode.Requirements.Listed)
				{
					WidgetEvent win = WidgetEvent.Create(eventInfo);
					pendingLayout.Add(win);
				}
			}
		}
		if (pendingLayout.GetChilds().Count > 0)
		{
			slider.Add(CreateEventSection(pendingLayout, "txt_menuEventRewards"));
		}

		MetroLayout joinedSection = MetroLayout.Create(Direction.vertical);
		MetroLayout joinableSection = MetroLayout.Create(Direction.vertical);
		MetroLayout newSection = MetroLayout.Create(Direction.vertical);
		List<GameModeEvent> currentEvents = new List<GameModeEvent>(AutoSingleton<GameStateRemoteSyncManager>.Instance.State.GameModeEvents.Dictionary);
		// When both events are upcoming, the earlier start comes first; otherwise the one ending
		// sooner comes first. The current time is read on every comparison.
		currentEvents.Sort((x, y) =>
		{
			System.DateTime currentTime = AutoSingleton<BackendTime>.Instance.GetUtcTime();
			if (x.StartTime > currentTime && y.StartTime > currentTime)
			{
				return x.StartTime.CompareTo(y.StartTime);
			}
			else
			{
				System.TimeSpan remainingX = x.EndTime - currentTime;
				System.TimeSpan remainingY = y.EndTime - currentTime;
				return remainingX.CompareTo(remainingY);
			}
		});
		foreach (GameModeEvent eventInfo in currentEvents)
		{
			if (eventInfo.Group != null)
			{
				GameModeConfig gameMode = Databases.GameModeDB.GetConfig(eventInfo.ModeID);
				if (gameMode.Requirements.Listed)
				{
					if (eventInfo.IsActive || eventInfo.IsNotStarted)
					{
						WidgetEvent win = WidgetEvent.Create(eventInfo);
						// Only current events report expiry, which starts the refresh coroutine.
						win.OnEventExpiration += OnEventExpired;
						if (eventInfo.IsActive)
						{
							if (eventInfo.Group.IsPlayerRegistered)
							{
								joinedSection.Add(win);
							}
							else
							{
								joinableSection.Add(win);
							}
						}
						else if (eventInfo.IsNotStarted)
						{
							newSection.Add(win);
						}
					}
				}
			}
		}
		if (joinedSection.GetChilds().Count > 0)
		{
			slider.Add(CreateEventSection(joinedSection, "txt_menuEventRegistered"));
		}
		if (joinableSection.GetChilds().Count > 0)
		{
			slider.Add(CreateEventSection(joinableSection, "txt_menuEventAvailable"));
		}
		if (newSection.GetChilds().Count > 0)
		{
			slider.Add(CreateEventSection(newSection, "txt_menuEventUpcoming"));
		}

		MetroLayout finishedSection = MetroLayout.Create(Direction.vertical);
		foreach (GameModeEvent eventInfo in finishedEvents)
		{
			// Finished events with no pending reward; those with one were placed in the rewards
			// section above.
			if (eventInfo.Group != null && AutoSingleton<GameStateRemoteSyncManager>.Instance.State.FinishedGameModeEvents.GetPendingReward(eventInfo.EventID) == null)
			{
				GameModeConfig gameMode = Databases.GameModeDB.GetConfig(eventInfo.ModeID);
				if (gameMode.Requirements.Listed)
				{
					WidgetEvent win = WidgetEvent.Create(eventInfo);
					finishedSection.Add(win);
				}
			}
		}
		if (finishedSection.GetChilds().Count > 0)
		{
			slider.Add(CreateEventSection(finishedSection, "txt_menuEventFinished"));
		}


		return slider;
	}

	private MetroWidget CreateNoEventsWidget()
	{
		MetroLayout noEventsLayout = MetroLayout.Create(MetroStyle.FramedLayout, Direction.vertical);
		noEventsLayout.Add(MetroSpacer.Create());

		MetroLabel noEventsHeader = MetroLabel.Create(new MetroStyleCarButtonOverlay(), "txt_menuEventsNoEvents");
		noEventsHeader.SetFont(MenuSkin.FontBig);
		noEventsHeader.SetFixedSize(1f);
		noEventsHeader.SetPadding(1.5f, 0f);
		noEventsHeader.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9TextTag));
		noEventsLayout.Add(noEventsHeader);

		MetroLabel noEventsText = MetroLabel.Create(new MetroStyleCarButtonOverlay(), "txt_menuEventsNoEventsDescr".Localize().Wrap(32));
		noEventsText.SetPadding(1.5f, 0f);
		noEventsText.SetFixedSize(1.5f);
		noEventsText.SetFont(MenuSkin.FontDefault);
		noEventsText.AlignmentOffset += 0.2f;
		noEventsLayout.Add(noEventsText);

		noEventsLayout.Add(MetroSpacer.Create());

		noEventsHeader.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 10));
		noEventsText.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 10));

		return noEventsLayout;
	}

	private MetroWidget CreateEventSection(MetroLayout eventsLayout, string headerStr)
	{
		MetroLayout wrapperLayout = MetroLayout.Create(Direction.vertical);
		// Each event gets 1.4 and the header 0.5 * 1.4 = 0.7, so three events give 3.5 * 1.4 =
		// 4.9.
		wrapperLayout.SetFixedSize((eventsLayout.GetChilds().Count + 0.5f) * 1.4f);

		MetroLabel header = MetroLabel.Create(headerStr);
		header.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Header));
		header.SetFixedSize(0.7f);
		header.SetPadding(1f, 0.05f);
		wrapperLayout.Add(header);
		wrapperLayout.Add(eventsLayout);

		return wrapperLayout;
	}
}
