/// <summary>
/// Keeps the local player's best runs per game mode board.
/// </summary>
public static class LeaderboardsHelper
{
	/// <summary>
	/// Records the run where it beats the best ever, and the latest event's best (or starts a new
	/// event). True when the latest event's entry changed; the replay is then stored for the main board.
	/// </summary>
	public static bool UpdateGameModeEntryIfBetter(string modeId, string leaderboardId, GameRunInfo run, bool biggerIsBetter,
		string replayData, string mainLeaderboardId)
	{
		Leaderboards leaderboards = AutoSingleton<GameStateLocalManager>.Instance.State.Leaderboards;
		bool updated = false;
		leaderboards.ExecuteTxn(() =>
		{
			GameModeLeaderboard entry = leaderboards.GetOrAddEntry(modeId, leaderboardId);
			GameRunInfo latest = entry.GameInfoLatestEvent;
			updated = latest == null || latest.EventId != run.EventId || IsBetter(run, latest, biggerIsBetter);
			if (!updated)
			{
				return;
			}
			if (!string.IsNullOrEmpty(replayData) && leaderboardId == mainLeaderboardId)
			{
				run.Replay.Id = AutoSingleton<ReplayManager>.Instance.StoreReplay(replayData);
			}
			entry.GameInfoLatestEvent = run;
			if (entry.GameInfoBestEver == null || IsBetter(run, entry.GameInfoBestEver, biggerIsBetter))
			{
				entry.GameInfoBestEver = run.Copy();
			}
		});
		return updated;
	}

	private static bool IsBetter(GameRunInfo run, GameRunInfo than, bool biggerIsBetter)
	{
		return biggerIsBetter ? run.Score > than.Score : run.Score < than.Score;
	}
}
