/// <summary>
/// The "PlayerProfile" node of the local state: loot, garage, showroom, XP, missions, tutorial
/// states, read mail, events to notify, the Facebook-like flag and the profile stats.
/// </summary>
public class PlayerProfile : CustomDataNode<PlayerProfile>
{
	private readonly LootInventory _lootInventory;
	private readonly CarInventory _carInventory;
	private readonly ShowroomInventory _showroomInventory;
	private readonly IntDataNode _xp;
	private readonly MissionsProfile _missions;
	private readonly DictDataNode<StringDataNode> _tutorialStates;
	private readonly DictDataNode<BoolDataNode> _readMessages;
	private readonly DictDataNode<BoolDataNode> _notifyEventIds;
	private readonly BoolDataNode _facebookLikeRewardCollected;
	private readonly ProfileStatsNode _stats;

	/// <summary>
	/// Registers each child node under its string key. XP starts at 0, and the read-mail and
	/// notify-event dictionaries get no public property, so they are reached only through the
	/// methods at the end.
	/// </summary>
	public PlayerProfile() : base(true)
	{
		_lootInventory = AddChild("LootInventory", new LootInventory());
		_carInventory = AddChild("CarInventory", new CarInventory());
		_showroomInventory = AddChild("ShowroomInventory", new ShowroomInventory());
		_xp = AddChild("XP", new IntDataNode(0));
		_missions = AddChild("Missions", new MissionsProfile());
		_tutorialStates = AddChild("TutorialStates", new DictDataNode<StringDataNode>(false));
		_readMessages = AddChild("ReadMessages", new DictDataNode<BoolDataNode>(false));
		_notifyEventIds = AddChild("NotifyEventIDs", new DictDataNode<BoolDataNode>(false));
		_facebookLikeRewardCollected = AddChild("IsFacebookLikeRewardCollected", new BoolDataNode(false, false));
		_stats = AddChild("Stats", new ProfileStatsNode());
	}

	#region Properties

	public LootInventory LootInventory { get { return _lootInventory; } }

	public CarInventory CarInventory { get { return _carInventory; } }

	public ShowroomInventory ShowroomInventory { get { return _showroomInventory; } }

	public IntDataNode XP { get { return _xp; } }

	public MissionsProfile Missions { get { return _missions; } }

	public DictDataNode<StringDataNode> TutorialStates { get { return _tutorialStates; } }

	public ProfileStatsNode Stats { get { return _stats; } }

	public bool IsFacebookLikeRewardCollected
	{
		get { return _facebookLikeRewardCollected.Value; }
		set { _facebookLikeRewardCollected.Value = value; }
	}

	#endregion

	/// <summary>
	/// Raises OnXPGained.
	/// </summary>
	public void AddXP(int xp)
	{
		// Adds to the stored total first, then raises OnXPGained with the amount gained rather
		// than the new total; a negative amount lowers the total and is reported the same way.
		_xp.Value += xp;
		GameEvents.OnXPGained(xp);
	}

	public bool IsMessageRead(string uid)
	{
		// Only the presence of the key counts; the stored bool is never read, so the dictionary
		// works as a set of read uids.
		return _readMessages.ContainsKey(uid);
	}

	public void OnMailMessageRead(string uid)
	{
		// Checked first, so a second call with the same uid leaves the dictionary unchanged.
		if (!IsMessageRead(uid))
		{
			_readMessages.Add(uid, new BoolDataNode(true));
		}
	}

	public bool WillNotifyForEventID(string eventId)
	{
		// Like IsMessageRead, only the key matters; the bool stored with it is never looked at.
		return _notifyEventIds.ContainsKey(eventId);
	}

	public void AddNotifyEventID(string eventId)
	{
		// Guarded the same way, so repeating an event id adds it only once.
		if (!WillNotifyForEventID(eventId))
		{
			_notifyEventIds.Add(eventId, new BoolDataNode(true));
		}
	}
}
