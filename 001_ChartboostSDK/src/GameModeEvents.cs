/*
 * The current game mode events, held in a dictionary child named Events that is keyed by mode ID.
 * A mode ID lookup is a direct dictionary access. An event ID lookup scans every event and returns
 * the first match, or null when none matches.
 */
using System;
using System.Collections.Generic;

using DataNode;

public class GameModeEvents : CustomDataNode<GameModeEvents>
{
    private readonly DictDataNode<GameModeEvent> _gameModeEvents;

    public GameModeEvents() : base(true)
    {
        _gameModeEvents = this.AddChild<DictDataNode<GameModeEvent>>("Events", new DictDataNode<GameModeEvent>());
    }

    public IEnumerable<GameModeEvent> Dictionary { get { return _gameModeEvents.Values; } }
    public DictDataNode<GameModeEvent> GameModeEvent { get { return _gameModeEvents; } }

    public GameModeEvent GetWithModeID(string modeID)
    {
        if (_gameModeEvents.ContainsKey(modeID))
        {
            return _gameModeEvents[modeID];
        }
        
        return null;
    }

    public GameModeEvent GetWithEventID(string eventID)
    {
        foreach (GameModeEvent gmEvent in Dictionary)
        {
            if (gmEvent.EventID.Equals(eventID))
            {
                return gmEvent;
            }
        }
        
        return null;
    }

    /// <summary>
    /// Adds each event's hash to the base hash; because it is a sum, the result does not depend on
    /// enumeration order.
    /// </summary>
    public override int GetHashCode()
    {
        int hashCode = base.GetHashCode();

        foreach (var gmEvent in _gameModeEvents.Values)
        {
            hashCode += gmEvent.GetHashCode();
        }

        return hashCode;
    }
}
