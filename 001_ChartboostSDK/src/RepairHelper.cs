using System;
using UnityEngine;

/// <summary>
/// A car is broken from its broken time for REPAIR_CAR_RARITY_FACTOR seconds a body rarity plus
/// REPAIR_CAR_LEVEL_FACTOR a level. Repairing costs REPAIR_CAR_GOLD_PER_SECOND of that time in gold,
/// falling to nothing when the time is up.
/// </summary>
public class RepairHelper : AutoSingleton<RepairHelper>
{
	public readonly string LOOT_ITEM_COST = LootItemFactory.LOOT_GOLD;

	private float GetRepairSeconds(CarProfile car)
	{
		KeyValueDatabase kvdb = Databases.KeyValueDB;
		return Mathf.Max(1f, kvdb.Get(KeyValues.REPAIR_CAR_RARITY_FACTOR, 60f) * car.GetBodyConfig().Rarity
			+ kvdb.Get(KeyValues.REPAIR_CAR_LEVEL_FACTOR, 30f) * car.GetLevel());
	}

	/// <summary>
	/// When the car is repaired, in milliseconds since 1970; 0 for a car never broken.
	/// </summary>
	public long GetRepairTime(CarProfile car)
	{
		return car.GetBrokenTime() > 0 ? car.GetBrokenTime() + (long)(GetRepairSeconds(car) * 1000f) : 0L;
	}

	public bool IsBroken(CarProfile car)
	{
		return DateTimeExtensions.currentTimeMillis() < GetRepairTime(car);
	}

	public TimeSpan GetTimeLeft(CarProfile car)
	{
		return TimeSpan.FromMilliseconds(Math.Max(0L, GetRepairTime(car) - DateTimeExtensions.currentTimeMillis()));
	}

	public BasicTimeVariableValue GetRepairCost(CarProfile car)
	{
		float seconds = GetRepairSeconds(car);
		int cost = Mathf.Max(1, Mathf.CeilToInt(seconds * Databases.KeyValueDB.Get(KeyValues.REPAIR_CAR_GOLD_PER_SECOND, 0.02f)));
		return new BasicTimeVariableValue(car.GetBrokenTime(), cost, 0, cost, -cost / seconds, 1f, false);
	}

	/// <summary>
	/// 0 once the car is repaired.
	/// </summary>
	public LootItemAmount GetCurrentRepairPrice(CarProfile car)
	{
		BasicTimeVariableValue cost = car.GetRepairCost();
		if (cost == null || !IsBroken(car))
		{
			return new LootItemAmount(LOOT_ITEM_COST, 0);
		}
		return new LootItemAmount(car.GetRepairCostLootItemId(), cost.Eval());
	}

	public void Repair(CarProfile car)
	{
		car.SetBrokenTime(0L);
	}
}
