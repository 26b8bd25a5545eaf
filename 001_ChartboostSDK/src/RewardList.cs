/// <summary>
/// A saved list of reward recipes (see Reward.ParseReward).
/// </summary>
public class RewardList : ListDataNode<StringDataNode>
{
}
