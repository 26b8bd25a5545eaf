/// <summary>
/// One player level: the total XP that reaches it and the reward given on reaching it.
/// </summary>
public class PlayerLevelConfig
{
    public int Level;
    public int XPRequired;
    public string RewardId;
}
