/// <summary>
/// The player's leaderboard entries, by game mode id then leaderboard id.
/// </summary>
public class Leaderboards : CustomDataNode<Leaderboards>
{
	private readonly DictDataNode<DictDataNode<GameModeLeaderboard>> _entries;

	public Leaderboards() : base(false)
	{
		_entries = AddChild("Entries", new DictDataNode<DictDataNode<GameModeLeaderboard>>(false));
	}

	/// <summary>
	/// Null when there is no entry.
	/// </summary>
	public GameModeLeaderboard GetEntry(string modeId, string leaderboardId)
	{
		return _entries.ContainsKey(modeId) && _entries[modeId].ContainsKey(leaderboardId) ? _entries[modeId][leaderboardId] : null;
	}

	public GameModeLeaderboard GetOrAddEntry(string modeId, string leaderboardId)
	{
		if (!_entries.ContainsKey(modeId))
		{
			_entries.Add(modeId, new DictDataNode<GameModeLeaderboard>(false));
		}
		if (!_entries[modeId].ContainsKey(leaderboardId))
		{
			_entries[modeId].Add(leaderboardId, new GameModeLeaderboard());
		}
		return _entries[modeId][leaderboardId];
	}
}
