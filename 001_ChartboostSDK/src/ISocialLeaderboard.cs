/// <summary>
/// Posts an integer score to, or requests scores from, a leaderboard by string id.
/// </summary>
public interface ISocialLeaderboard
{
    SocialPlatformType GetPlatformType();

    void PostScore(string leaderboardId, int score);

    void GetScores(string leaderboardId);
}
