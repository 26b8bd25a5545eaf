/*
 * Holds a list of integer positions and a reward list as children named Positions and Rewards. The
 * properties expose the nodes themselves rather than copies of their values.
 */
using DataNode;

public class GameModePayout : CustomDataNode<GameModePayout>
{
    private readonly ListDataNode<IntDataNode> _positions;
    private readonly RewardList _rewards;

    public GameModePayout() : base(true)
    {
        _positions = this.AddChild<ListDataNode<IntDataNode>>("Positions", new ListDataNode<IntDataNode>(false));
        _rewards = this.AddChild<RewardList>("Rewards", new RewardList());
    }

	public ListDataNode<IntDataNode> Positions { get { return _positions; } }
	public RewardList Rewards { get { return _rewards; } }
}
