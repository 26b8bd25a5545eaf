/// <summary>
/// Category and score order of one leaderboard kind; Invalid marks unknown ids.
/// </summary>
public struct LeaderboardsConfig
{
    public ScoreCategory Category;
    public bool BiggerIsBetter;

    public static LeaderboardsConfig Invalid = new LeaderboardsConfig() { Category = ScoreCategory.invalid };
}
