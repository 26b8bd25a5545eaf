/// <summary>
/// Score categories with invalid pinned at -1, so time starts at 0.
/// </summary>
public enum ScoreCategory
{
    invalid = -1,
    time,
    distance,
    value,
    cash,
    stunt,
}
