/*
 * Keeps finished game mode events and the rewards still pending for them as two dictionary
 * children, Events and PendingRewards. Pending rewards are found by key, while events are found by
 * scanning for a matching EventID.
 */
using System;
using System.Collections.Generic;

public class FinishedGameModeEvents : CustomDataNode<FinishedGameModeEvents>
{
    private readonly DictDataNode<GameModeEvent> _gameModeEvents;
    private readonly DictDataNode<FinishedGameModeEventReward> _pendingRewards;

    public FinishedGameModeEvents() : base(true)
    {
        _gameModeEvents = this.AddChild<DictDataNode<GameModeEvent>>("Events", new DictDataNode<GameModeEvent>());
        _pendingRewards = this.AddChild<DictDataNode<FinishedGameModeEventReward>>("PendingRewards", new DictDataNode<FinishedGameModeEventReward>());
    }

    public IEnumerable<GameModeEvent> Values { get { return _gameModeEvents.Values; } }

	/// <summary>
	/// Returns null when no reward is stored under eventId.
	/// </summary>
	public FinishedGameModeEventReward GetPendingReward(string eventId) { return _pendingRewards.ContainsKey(eventId) ? _pendingRewards[eventId] : null; }
    
    public GameModeEvent GetWithEventID(string eventID)
    {
        foreach (GameModeEvent gmEvent in _gameModeEvents.Values)
        {
            if (gmEvent.EventID.Equals(eventID))
            {
                return gmEvent;
            }
        }

        return null;
    }

    public override int GetHashCode()
    {
        int hashCode = base.GetHashCode();

        foreach (GameModeEvent gmEvent in _gameModeEvents.Values)
        {
            // The hash multiplies, then adds: a base of 7 and one event hashing to 3 that has a
            // pending reward give 7 * 3 + 1 = 22.
            hashCode *= gmEvent.GetHashCode();
            hashCode += GetPendingReward(gmEvent.EventID) != null ? 1 : 0;
        }

        return hashCode;
    }
}
