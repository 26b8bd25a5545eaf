/// <summary>
/// A friend: platform ids, the name to show, and the leaderboard entries of their saved game.
/// </summary>
public class Friend : CustomDataNode<Friend>
{
	/// <summary>
	/// The fields are readonly and set once in the constructor, so these same child nodes live as
	/// long as the friend.
	/// </summary>
	private readonly StringDataNode _valnevexId;
	private readonly StringDataNode _facebookId;
	private readonly StringDataNode _gameCenterId;
	private readonly StringDataNode _googleId;
	private readonly StringDataNode _displayName;
	private readonly Leaderboards _leaderboards;

	/// <summary>
	/// The false passed to the base and to each child turns off warnings throughout the friend.
	/// </summary>
	public Friend() : base(false)
	{
		// Each child is added under its own name, and every string starts empty rather than null.
		_valnevexId = AddChild("ValnevexID", new StringDataNode(string.Empty, false));
		_facebookId = AddChild("FacebookID", new StringDataNode(string.Empty, false));
		_gameCenterId = AddChild("GameCenterID", new StringDataNode(string.Empty, false));
		_googleId = AddChild("GoogleID", new StringDataNode(string.Empty, false));
		_displayName = AddChild("DisplayName", new StringDataNode(string.Empty, false));
		// These entries are what FriendsRoadSignManager reads to find each friend's best score.
		_leaderboards = AddChild("Leaderboards", new Leaderboards());
	}

	/// <summary>
	/// Read-only views that change only when data is applied to the friend; null data for a string
	/// comes through as null.
	/// </summary>
	public string ValnevexID { get { return _valnevexId.Value; } }
	public string FacebookID { get { return _facebookId.Value; } }
	public string GameCenterID { get { return _gameCenterId.Value; } }
	public string GoogleID { get { return _googleId.Value; } }
	public string DisplayName { get { return _displayName.Value; } }
	public Leaderboards Leaderboards { get { return _leaderboards; } }
}
