/// <summary>
/// Holds the server-side game state as a data-node tree with four non-nullable children: mailbox,
/// friends, active game mode events and finished game mode events. The properties unwrap each
/// wrapper to its current value. FillDefault seeds two events from their game mode configs, each
/// with an empty string and zero. The two hash methods return the hash codes of the event
/// collections.
/// </summary>
public class GameStateRemote : CustomDataNode<GameStateRemote>
{
	private readonly NonNullableDataNode<Mailbox> _mailbox;
	private readonly NonNullableDataNode<Friends> _friends;
	private readonly NonNullableDataNode<GameModeEvents> _gameModeEvents;
	private readonly NonNullableDataNode<FinishedGameModeEvents> _finishedGameModeEvents;

	public GameStateRemote() : base(true)
	{
		_mailbox = AddChild("Mailbox", new NonNullableDataNode<Mailbox>(new Mailbox()));
		_friends = AddChild("Friends", new NonNullableDataNode<Friends>(new Friends()));
		_gameModeEvents = AddChild("GameModeEvents", new NonNullableDataNode<GameModeEvents>(new GameModeEvents()));
		_finishedGameModeEvents = AddChild("FinishedGameModeEvents", new NonNullableDataNode<FinishedGameModeEvents>(new FinishedGameModeEvents()));
	}

	public Mailbox Mailbox
	{
		get { return _mailbox.Value; }
	}

	public Friends Friends
	{
		get { return _friends.Value; }
	}

	public GameModeEvents GameModeEvents
	{
		get
		{
			return _gameModeEvents.Value;
		}
	}

	public FinishedGameModeEvents FinishedGameModeEvents
	{
		get
		{
			return _finishedGameModeEvents.Value;
		}
	}

	#region game mode events
	public void FillDefault()
	{
		GameModeDatabase gmdb = Databases.GameModeDB;

		// Each event is stored under the same key that is used to look up its config.
		GameModeConfig conf = gmdb.GetConfig("roadtrip");
		GameModeEvent eventModel = new GameModeEvent(conf.GameModeID, string.Empty, 0);
		GameModeEvents.GameModeEvent.Add("roadtrip", eventModel);

		conf = gmdb.GetConfig("tutorial");
		eventModel = new GameModeEvent(conf.GameModeID, string.Empty, 0);
		GameModeEvents.GameModeEvent.Add("tutorial", eventModel);
	}


	#endregion

	public int GetGameModeEventsHashCode()
	{
		// Uses whatever GetHashCode the collection defines; without an override, this reflects
		// reference identity rather than content.
		return _gameModeEvents.Value.GetHashCode();
	}

	public int GetFinishedGameModeEventsHashCode()
	{
		return _finishedGameModeEvents.Value.GetHashCode();
	}
}
