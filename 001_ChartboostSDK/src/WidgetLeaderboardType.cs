/// <summary>
/// Widget leaderboard kinds with invalid pinned at -1, so group is 0.
/// </summary>
public enum WidgetLeaderboardType
{
    invalid = -1,
    group,
    friends,
    friendsGarage,
    friendsShowroom,
}
