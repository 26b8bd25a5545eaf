/// <summary>
/// The player's entry on one board of a game mode: the best run ever, and the best run of the
/// latest event played.
/// </summary>
public class GameModeLeaderboard : CustomDataNode<GameModeLeaderboard>
{
	private readonly NullableDataNode<GameRunInfo> _gameInfoBestEver;
	private readonly NullableDataNode<GameRunInfo> _gameInfoLatestEvent;

	public GameModeLeaderboard() : base(false)
	{
		_gameInfoBestEver = AddChild("GameInfoBestEver", new NullableDataNode<GameRunInfo>(null, false));
		_gameInfoLatestEvent = AddChild("GameInfoLatestEvent", new NullableDataNode<GameRunInfo>(null, false));
	}

	public GameRunInfo GameInfoBestEver
	{
		get { return _gameInfoBestEver.Value; }
		set { _gameInfoBestEver.Value = value; }
	}

	public GameRunInfo GameInfoLatestEvent
	{
		get { return _gameInfoLatestEvent.Value; }
		set { _gameInfoLatestEvent.Value = value; }
	}
}
