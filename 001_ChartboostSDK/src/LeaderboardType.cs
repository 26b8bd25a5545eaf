/// <summary>
/// Four leaderboard kinds, longestDistance at 0 through garageValue at 3.
/// </summary>
public enum LeaderboardType
{
    longestDistance,
    showroomValue,
    showroomNbCars,
    garageValue,
}
