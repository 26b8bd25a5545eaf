// Stand-in for Prime31's Play Game Services plugin: the native leaderboard screen is only recorded.
public enum GPGLeaderboardTimeScope
{
	Unknown = -1,
	Today = 1,
	ThisWeek = 2,
	AllTime = 3
}

public static class PlayGameServices
{
	public static string LastShownLeaderboard { get; private set; }

	public static void showLeaderboard(string leaderboardId, GPGLeaderboardTimeScope timeScope)
	{
		LastShownLeaderboard = leaderboardId;
	}
}
