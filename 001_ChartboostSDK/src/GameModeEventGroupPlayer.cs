/*
 * One member of an event group: a position, several account IDs, a display name, a guest ID and an
 * optional run record, each stored as a data node child. Score and CarProfile come from the run
 * record and fall back to 0 and null when it is absent, so callers can read them without checking
 * the record first. DisplayName substitutes a localized guest label when no name is stored.
 */
using DataNode;

public class GameModeEventGroupPlayer : CustomDataNode<GameModeEventGroupPlayer>
{
    private readonly IntDataNode _position;
    private readonly StringDataNode _valnevexId;
    private readonly StringDataNode _facebookId;
    private readonly StringDataNode _gamecenterId;
    private readonly StringDataNode _googleId;
    private readonly StringDataNode _displayName;
    private readonly StringDataNode _guestId;
    private readonly NullableDataNode<GameRunInfo> _gameRunInfo;

    public GameModeEventGroupPlayer() : base(false)
    {
        _position = this.AddChild<IntDataNode>("Position", new IntDataNode(0));
        _valnevexId = this.AddChild<StringDataNode>("ValnevexID", new StringDataNode(string.Empty));
        // The platform IDs, display name and guest ID are built with false as the second argument,
        // unlike Position and ValnevexID.
        _facebookId = this.AddChild<StringDataNode>("FacebookID", new StringDataNode(string.Empty, false));
        _gamecenterId = this.AddChild<StringDataNode>("GameCenterID", new StringDataNode(string.Empty, false));
        _googleId = this.AddChild<StringDataNode>("GoogleID", new StringDataNode(string.Empty, false));
        _displayName = this.AddChild<StringDataNode>("DisplayName", new StringDataNode(string.Empty, false));
        _guestId = this.AddChild<StringDataNode>("GuestID", new StringDataNode(string.Empty, false));
        _gameRunInfo = this.AddChild<NullableDataNode<GameRunInfo>>("GameRunInfo", new NullableDataNode<GameRunInfo>());
    }

    public int Position { get { return _position.Value; } }
    public string ValnevexID { get { return _valnevexId.Value; } }
    public string FacebookID { get { return _facebookId.Value; } }
    public string GameCenterID { get { return _gamecenterId.Value; } }
    public string GoogleID { get { return _googleId.Value; } }
    /// <summary>
    /// With an empty stored name and a GuestID of "42", this returns the localized txt_guest text
    /// followed directly by "42", with no separator.
    /// </summary>
    public string DisplayName { get { return string.IsNullOrEmpty(_displayName.Value) ? "txt_guest".Localize() + _guestId.Value : _displayName.Value; } }
    public string GuestID { get { return _guestId.Value; } }

    public int Score { get { return GameRunInfo == null ? 0 : GameRunInfo.Score; } }

    public CarProfile CarProfile { get { return GameRunInfo == null ? null : GameRunInfo.CarProfile; } }

    public GameRunInfo GameRunInfo { get { return _gameRunInfo.Value; } }

    public override string ToString()
    {
        // DisplayName here is the computed value, so a player without a stored name shows the
        // guest label.
        return string.Format("<GameModeEventGroupPlayer> _valnevexID: {0}, _facebookID: {1}, _gcID: {2}, _googleID: {3}, DisplayName: {4}",
                ValnevexID,
                FacebookID,
                GameCenterID,
                GoogleID,
                DisplayName);
    }
}
