/*
 * Stores a start position (default 1), an end position (default -1) and a reward recipe name
 * (default empty), each read through a matching property. No range checks are applied to the
 * positions here.
 */
using DataNode;

public class GameModeEventGroupReward : CustomDataNode<GameModeEventGroupReward>
{
    private readonly IntDataNode _startPosition;
    private readonly IntDataNode _endPosition;
    private readonly StringDataNode _rewardRecipe;

    public GameModeEventGroupReward() : base(false)
    {
        _startPosition = this.AddChild<IntDataNode>("StartPosition", new IntDataNode(1));
        _endPosition = this.AddChild<IntDataNode>("EndPosition", new IntDataNode(-1, false));
        _rewardRecipe = this.AddChild<StringDataNode>("RewardRecipe", new StringDataNode(string.Empty));
    }

    public int StartPosition { get { return _startPosition.Value; } }
    public int EndPosition { get { return _endPosition.Value; } }
    public string RewardRecipe { get { return _rewardRecipe.Value; } }
}
