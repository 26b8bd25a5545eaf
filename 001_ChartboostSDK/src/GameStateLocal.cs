/// <summary>
/// Holds the player's locally saved game state as a data-node tree with three named children: the
/// player profile, the leaderboards and a string map of shared states. A new instance reports
/// IsValid false until either FillDefault seeds the starting inventory or ApplyJsonData loads saved
/// data. Both of those read the energy tuning from the key-value database. FillDefault is meant for
/// an empty state only, which is detected by the fixed inventory having no entries.
/// </summary>
public class GameStateLocal : CustomDataNode<GameStateLocal>
{
	private readonly PlayerProfile _profile;
	private readonly Leaderboards _leaderboards;
	private readonly DictDataNode<StringDataNode> _sharedStates;

	public GameStateLocal() : base(true)
	{
		_profile = AddChild("PlayerProfile", new PlayerProfile());
		_leaderboards = AddChild("Leaderboards", new Leaderboards());
		_sharedStates = AddChild("SharedStates", new DictDataNode<StringDataNode>());

		IsValid = false;
	}

	public PlayerProfile Profile
	{
		get { return _profile; }
	}

	public Leaderboards Leaderboards
	{
		get { return _leaderboards; }
	}

	public DictDataNode<StringDataNode> SharedStates
	{
		get { return _sharedStates; }
	}

    public bool IsValid { get; private set; }

	public bool IsFilled()
	{
		// Filled means the fixed inventory has at least one entry. FillDefault adds three, so a
		// state it has seeded is never seeded again.
		return Profile.LootInventory.FixedInventory.Count > 0;
	}

	public void FillDefault()
	{
		if (IsFilled())
		{
			UnityEngine.Debug.LogWarning("Attempting to fill default values on a local game state that is already filled!");
            return;
		}

        PlayerProfile profile = Profile;
        KeyValueDatabase kvb = Databases.KeyValueDB;

        //Fixed inventories.
        LootInventory inventory = profile.LootInventory;
        inventory.FixedInventory.Add(LootItemFactory.LOOT_GOLD, new IntDataNode(0));
        inventory.FixedInventory.Add(LootItemFactory.LOOT_BUCK, new IntDataNode(0));

        // Garage slots start at the configured minimum car capacity, which is 25 when the key is
        // absent.
        int minCarCapacity = kvb.Get(KeyValues.INVENTORY_CAR_MIN_CAPACITY, 25);
        inventory.FixedInventory.Add(LootItemFactory.LOOT_GARAGE_SLOT, new IntDataNode(minCarCapacity));

        // Variable inventories.
        float gasSlope = 1f / kvb.Get(KeyValues.ENERGY_RECOVERY_SLOPE, 600f);
        int gasStarter = kvb.Get(KeyValues.ENERGY_STARTING_AMOUNT, 10);
        var amount = new BasicTimeVariableValue(DateTimeExtensions.currentTimeMillis(), gasStarter, 0, gasStarter,
            gasSlope, 1f, true);
        inventory.VariableInventory.Add(LootItemFactory.LOOT_GAS, amount);

        IsValid = true;
	}

	public override void ApplyJsonData(object data)
	{
        base.ApplyJsonData(data);

        PlayerProfile profile = Profile;
        KeyValueDatabase kvb = Databases.KeyValueDB;

        // Update secondary values - like the gas recharge rate and start amount.
        LootInventory inventory = profile.LootInventory;
        // The slope is recomputed from the live configuration on every load, so any slope stored
        // in the saved data is replaced.
        float gasSlope = 1f / kvb.Get(KeyValues.ENERGY_RECOVERY_SLOPE, 600f);
        int gasStarter = kvb.Get(KeyValues.ENERGY_STARTING_AMOUNT, 10);
        // Indexing requires the loaded data to contain a gas entry in the variable inventory.
        var gasValue = inventory.VariableInventory[LootItemFactory.LOOT_GAS];
        gasValue.Slope = gasSlope;
        // The maximum is only raised, never lowered. If the configured start is 15 and the saved
        // max is 10, max becomes 15; a saved max of 20 stays 20.
        if (gasStarter > gasValue.MaxValue)
        {
            gasValue.MaxValue = gasStarter;
        }

        IsValid = true;
    }

	public void AddSharedState(string key, string value)
	{
		_sharedStates.Add(key, new StringDataNode(value));
	}
}
