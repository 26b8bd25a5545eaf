using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One thing granted: loot, a change to a variable loot item, or a car, shown in a container
/// (ContainerType.none: shown as it is).
/// </summary>
public class Reward
{
	public Reward(ContainerType containerType, LootItemAmount loot, VariableLootItem variableLoot, CarProfile car)
	{
		ContainerType = containerType;
		Loot = loot;
		VariableLoot = variableLoot;
		Car = car;
	}

	public ContainerType ContainerType { get; private set; }

	public LootItemAmount Loot { get; private set; }

	public VariableLootItem VariableLoot { get; private set; }

	public CarProfile Car { get; private set; }

	public bool ContainsLoot()
	{
		return Loot != null;
	}

	public bool ContainsVariableLoot()
	{
		return VariableLoot != null;
	}

	public bool ContainsCar()
	{
		return Car != null;
	}

	/// <summary>
	/// A recipe is a JSON array of reward rows, or one row, with the Rewards table's columns as keys
	/// (see RewardConfig); the rows are granted as the first row's Strategy says. Null if it isn't JSON.
	/// </summary>
	public static List<Reward> ParseReward(string recipe)
	{
		ArrayList rows = recipe.arrayListFromJson();
		if (rows == null)
		{
			Hashtable row = recipe.hashtableFromJson();
			if (row == null)
			{
				return null;
			}
			rows = new ArrayList { row };
		}

		List<RewardConfig> configs = new List<RewardConfig>();
		foreach (object row in rows)
		{
			if (row is Hashtable)
			{
				configs.Add(RewardConfig.FromJsonData((Hashtable)row));
			}
		}
		return RewardFactory.Create(configs, true);
	}
}
