using System.Collections.Generic;

/// <summary>
/// The player's friends as the game server knows them, by valnevex id.
/// </summary>
public class Friends : CustomDataNode<Friends>
{
	private readonly DictDataNode<Friend> _friends;

	public Friends() : base(false)
	{
		_friends = AddChild("Friends", new DictDataNode<Friend>(false));
	}

	public int Count
	{
		get { return _friends.Count; }
	}

	public List<Friend> Get()
	{
		return new List<Friend>(_friends.Values);
	}

	/// <summary>
	/// Null when the player is not a friend.
	/// </summary>
	public Friend Get(string playerId)
	{
		return playerId != null && _friends.ContainsKey(playerId) ? _friends[playerId] : null;
	}
}
