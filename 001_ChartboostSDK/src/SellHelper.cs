using UnityEngine;

/// <summary>
/// Car sell prices in bucks: (body value + SELL_ADD_ON_BASE_FACTOR x add-on values) ^ SELL_POWER_FACTOR
/// x SELL_BASE_FACTOR, raised by SELL_CAR_LEVEL_FACTOR a level and SELL_CAR_RARITY_FACTOR a rarity above 1.
/// </summary>
public static class SellHelper
{
	public static LootItemAmount GetSellPrice(CarProfile car)
	{
		return GetSellPrice(car, car.GetLevel());
	}

	public static LootItemAmount GetSellPrice(CarProfile car, int level)
	{
		KeyValueDatabase kvdb = Databases.KeyValueDB;
		BodyConfig bc = car.GetBodyConfig();
		float value = bc.BaseValue;
		foreach (AddOnConfig aoc in car.GetAddOnConfigs())
		{
			value += kvdb.Get(KeyValues.SELL_ADD_ON_BASE_FACTOR, 1f) * aoc.BaseValue;
		}
		value = kvdb.Get(KeyValues.SELL_BASE_FACTOR, 1f) * Mathf.Pow(Mathf.Max(0f, value), kvdb.Get(KeyValues.SELL_POWER_FACTOR, 1f))
			* (1f + kvdb.Get(KeyValues.SELL_CAR_LEVEL_FACTOR, 0.1f) * (level - 1))
			* (1f + kvdb.Get(KeyValues.SELL_CAR_RARITY_FACTOR, 0.5f) * (bc.Rarity - 1));
		return new LootItemAmount(LootItemFactory.LOOT_BUCK, Mathf.RoundToInt(value));
	}

	/// <summary>
	/// Credits the sell price; removing the car is the caller's.
	/// </summary>
	public static void Sell(CarProfile car)
	{
		LootInventoryHelper.Add(GetSellPrice(car));
	}
}
