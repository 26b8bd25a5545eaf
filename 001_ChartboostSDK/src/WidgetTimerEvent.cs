/*
 * Shows an event's countdown and reports when its phase changes. Setup records the event object,
 * its id at that moment and its starting phase. The label timer keeps calling GetText, which works
 * out the phase again from backend UTC time. Update compares the live phase with the stored one
 * every frame, and stops for good once the event object's id no longer matches the recorded one.
 */
using System;
using UnityEngine;

/// <summary>
/// An event's timer: the time to its start, then the time left, then "event ended". OnEventExpiration
/// is raised when it starts and when it ends; OnEventInvalidated when a sync replaces it by another
/// event.
/// </summary>
public class WidgetTimerEvent : MetroWidget
{
	/// <summary>
	/// The phases are ordered numbers, and Update only acts when a phase is greater than the stored
	/// one, so their order matters.
	/// </summary>
	private const int UPCOMING = 0;
	private const int ACTIVE = 1;
	private const int FINISHED = 2;
	private const int INVALID = 3;

	public event Action OnEventExpiration;
	public event Action OnEventInvalidated;

	private GameModeEvent _gme;
	private string _eventId;
	private int _phase;

	public static WidgetTimerEvent Create(GameModeEvent gme, MetroFont font, MetroAlign align)
	{
		GameObject go = new GameObject(typeof(WidgetTimerEvent).ToString());
		return go.AddComponent<WidgetTimerEvent>().Setup(gme, font, align);
	}

	private WidgetTimerEvent Setup(GameModeEvent gme, MetroFont font, MetroAlign align)
	{
		_gme = gme;
		// The id is copied because the same GameModeEvent object may get a new EventID in place; a
		// mismatch with this copy is how replacement is detected.
		_eventId = gme.EventID;
		_phase = GetPhase();
		MetroLabelTimer label = MetroLabelTimer.Create(MetroStyle.Default, GetText);
		label.SetFont(font);
		label.SetAlignment(align);
		Add(label);
		return this;
	}

	private int GetPhase()
	{
		return _gme.IsNotStarted ? UPCOMING : _gme.IsActive ? ACTIVE : FINISHED;
	}

	private string GetText()
	{
		DateTime now = AutoSingleton<BackendTime>.Instance.GetUtcTime();
		switch (GetPhase())
		{
			case UPCOMING:
				return TimeUtil.FormatEventTimeLeft((float)(_gme.StartTime - now).TotalSeconds);
			case ACTIVE:
				return "txt_endsIn".Localize() + " " + TimeUtil.FormatEventTimeLeft((float)(_gme.EndTime - now).TotalSeconds);
			default:
				return "txt_menuEndRunEventEnded".Localize();
		}
	}

	private void Update()
	{
		if (_phase == INVALID)
		{
			return;
		}
		if (_gme.EventID != _eventId)
		{
			_phase = INVALID;
			if (OnEventInvalidated != null)
			{
				OnEventInvalidated();
			}
			return;
		}
		int phase = GetPhase();
		// Only a move forward counts, and each move raises the event once: a jump from UPCOMING
		// straight to FINISHED in one frame raises OnEventExpiration once, not twice.
		if (phase > _phase)
		{
			_phase = phase;
			if (OnEventExpiration != null)
			{
				OnEventExpiration();
			}
		}
	}
}
