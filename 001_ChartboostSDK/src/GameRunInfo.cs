using System;

/// <summary>
/// One scored run: score, seed, replay, a copy of the car and the event it was run in. Applying data
/// that names a replay tells the global replay listeners (the replay cache).
/// </summary>
public class GameRunInfo : CustomDataNode<GameRunInfo>
{
	private static Action<ReplayInfo> _globalReplayUrlListeners;

	private readonly IntDataNode _score;
	private readonly IntDataNode _seed;
	private readonly ReplayInfo _replay;
	private readonly NullableDataNode<CarProfile> _carProfile;
	private readonly StringDataNode _eventId;

	public GameRunInfo() : base(false)
	{
		_score = AddChild("Score", new IntDataNode(0, false));
		_seed = AddChild("Seed", new IntDataNode(0, false));
		_replay = AddChild("Replay", new ReplayInfo());
		_carProfile = AddChild("CarProfile", new NullableDataNode<CarProfile>(null, false));
		_eventId = AddChild("EventId", new StringDataNode(string.Empty, false));
	}

	/// <summary>
	/// The car is copied, without its repair data when forRemote.
	/// </summary>
	public GameRunInfo(int score, int seed, string replayId, CarProfile car, string eventId, bool forRemote) : this()
	{
		_score.Value = score;
		_seed.Value = seed;
		_replay.Id = replayId;
		_carProfile.Value = car == null ? null : forRemote ? car.CopyForRemoteState() : car.Copy();
		_eventId.Value = eventId;
	}

	public int Score { get { return _score.Value; } }

	public int Seed { get { return _seed.Value; } }

	public ReplayInfo Replay { get { return _replay; } }

	public CarProfile CarProfile { get { return _carProfile.Value; } }

	public string EventId { get { return _eventId.Value; } }

	public static void AddGlobalReplayUrlListener(Action<ReplayInfo> listener)
	{
		_globalReplayUrlListeners += listener;
	}

	public static void RemoveGlobalReplayUrlListener(Action<ReplayInfo> listener)
	{
		_globalReplayUrlListeners -= listener;
	}

	public override void ApplyJsonData(object data)
	{
		base.ApplyJsonData(data);
		if (_globalReplayUrlListeners != null && (!string.IsNullOrEmpty(_replay.Id) || !string.IsNullOrEmpty(_replay.URL)))
		{
			_globalReplayUrlListeners(_replay);
		}
	}
}
