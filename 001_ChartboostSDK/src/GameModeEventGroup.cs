/*
 * A group within an event. It records whether the player is registered, the group's players keyed
 * in a dictionary, the reward bands and the maximum group size, which is 0 by default. The players
 * node itself is exposed, while the rewards are exposed only for enumeration.
 */
using System.Collections;
using System.Collections.Generic;

using DataNode;

public class GameModeEventGroup : CustomDataNode<GameModeEventGroup>
{
    private readonly BoolDataNode _isPlayerRegistered;
    private readonly DictDataNode<GameModeEventGroupPlayer> _players;
    private readonly ListDataNode<GameModeEventGroupReward> _rewards;
    private readonly IntDataNode _maxGroupSize;

    public GameModeEventGroup() : base(false)
    {
        _isPlayerRegistered = this.AddChild<BoolDataNode>("IsPlayerRegistered", new BoolDataNode(false));
        _players = this.AddChild<DictDataNode<GameModeEventGroupPlayer>>("Players", new DictDataNode<GameModeEventGroupPlayer>());
        _rewards = this.AddChild<ListDataNode<GameModeEventGroupReward>>("Rewards", new ListDataNode<GameModeEventGroupReward>());
        _maxGroupSize = this.AddChild<IntDataNode>("MaxGroupSize", new IntDataNode(0));
    }

    public bool IsPlayerRegistered { get { return _isPlayerRegistered.Value; } }
    public DictDataNode<GameModeEventGroupPlayer> Players { get { return _players; } }
    public IEnumerable<GameModeEventGroupReward> Rewards { get { return _rewards; } }

    public int MaxGroupSize { get { return _maxGroupSize.Value; } }

    /// <summary>
    /// Sums the registration flag, each player's hash and the base hash. Addition makes the result
    /// independent of player order, and rewards and MaxGroupSize are not added here.
    /// </summary>
    public override int GetHashCode()
    {
        int hashCode = IsPlayerRegistered ? 1 : 0;

        if (_players != null)
        {
            foreach (GameModeEventGroupPlayer player in _players.Values)
            {
                hashCode += player.GetHashCode();
            }
        }
        return base.GetHashCode() + hashCode;
    }
}
