/*
 * One scheduled game mode event, made of a mode ID, an event ID, a seed, a start and end time and
 * an optional group, all kept as data node children. IsActive, IsNotStarted and IsFinished each
 * read the backend UTC time afresh and compare it with the window. With the default window from
 * DateTime.MinValue to DateTime.MaxValue, an event counts as active. The hash code folds in those
 * time-dependent flags, so it can change as time passes without any stored data changing.
 */
using System;

public class GameModeEvent : CustomDataNode<GameModeEvent>
{
    private readonly StringDataNode _modeId;
    private readonly StringDataNode _eventId;

    private readonly IntDataNode _seed;

    private readonly DateTimeDataNode _startTime;
    private readonly DateTimeDataNode _endTime;

    private readonly NullableDataNode<GameModeEventGroup> _group;

    /// <summary>
    /// Chains to the main constructor with empty IDs and seed 0.
    /// </summary>
    public GameModeEvent() : this(string.Empty, string.Empty, 0)
    {
    }

    public GameModeEvent(
        string modeId,
        string eventId,
        int seed) : base(true)
    {
        _modeId = this.AddChild<StringDataNode>("GameModeID", new StringDataNode(modeId));
        _eventId = this.AddChild<StringDataNode>("EventID", new StringDataNode(eventId));
        _seed = this.AddChild<IntDataNode>("Seed", new IntDataNode(seed));
        _startTime = this.AddChild<DateTimeDataNode>("StartTime", new DateTimeDataNode(DateTime.MinValue));
        _endTime = this.AddChild<DateTimeDataNode>("EndTime", new DateTimeDataNode(DateTime.MaxValue, false));
        _group = this.AddChild<NullableDataNode<GameModeEventGroup>>("Group", new NullableDataNode<GameModeEventGroup>(null));
    }

    public string ModeID { get { return _modeId.Value; } }
    public string EventID { get { return _eventId.Value; } }
    public int Seed { get { return _seed.Value; } }

    public DateTime StartTime { get { return _startTime.Value; } }
    public DateTime EndTime { get { return _endTime.Value; } }

    public GameModeEventGroup Group { get { return _group.Value; } }

    public bool IsActive
    {
        get
        {
            DateTime utcTime = AutoSingleton<BackendTime>.Instance.GetUtcTime();
            // Both ends are inclusive: at exactly EndTime the event is still active, and
            // IsFinished is still false.
            return utcTime >= StartTime && utcTime <= EndTime;
        }
    }

    public bool IsNotStarted
    {
        get
        {
            DateTime utcTime = AutoSingleton<BackendTime>.Instance.GetUtcTime();
            return utcTime < StartTime;
        }
    }

    public bool IsFinished
    {
        get
        {
            DateTime utcTime = AutoSingleton<BackendTime>.Instance.GetUtcTime();
            return utcTime > EndTime;
        }
    }

    public override int GetHashCode()
	{
        int hashCode = base.GetHashCode();

        hashCode = hashCode * 31 + _startTime.Value.GetHashCode();
        hashCode = hashCode * 31 + _endTime.Value.GetHashCode();

        // Adds 1 while the event is active and 1 once it is finished, so a live event and an ended
        // one hash differently even with equal times.
        hashCode += IsActive ? 1 : 0;
        hashCode += IsFinished ? 1 : 0;

        if (_group.Value != null)
        {
            hashCode = hashCode * 31 + _group.Value.GetHashCode();
        }

        return hashCode;
	}
}
