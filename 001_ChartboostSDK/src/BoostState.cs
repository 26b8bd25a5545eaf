/// <summary>
/// Three boost levels: none at 0, boost at 1, megaBoost at 2.
/// </summary>
public enum BoostState
{
    none,
    boost,
    megaBoost,
}
