/// <summary>
/// Two reward strategies: fix at 0, the default, and random at 1.
/// </summary>
public enum RewardStrategy
{
    fix,
    random,
}
