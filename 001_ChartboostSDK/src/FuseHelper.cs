using UnityEngine;

/// <summary>
/// Fusion values of one material car for a base car. XP: match factor x FUSE_BASE_FACTOR, raised by
/// FUSE_CAR_LEVEL_FACTOR a level and FUSE_CAR_RARITY_FACTOR a body rarity above 1 of the material;
/// price in bucks: the same without the match factor, on the base car's level.
/// </summary>
public static class FuseHelper
{
	public static float GetMatchFactor(CarProfile baseCar, CarProfile fusedCar)
	{
		KeyValueDatabase kvdb = Databases.KeyValueDB;
		BodyConfig bc = baseCar.GetBodyConfig();
		BodyConfig fused = fusedCar.GetBodyConfig();
		if (bc.BodyID == fused.BodyID)
		{
			return kvdb.Get(KeyValues.FUSE_BODY_MATCH_FACTOR, 2f);
		}
		if (bc.Category == fused.Category)
		{
			return kvdb.Get(KeyValues.FUSE_CATEGORY_MATCH_FACTOR, 1.5f);
		}
		return kvdb.Get(KeyValues.FUSE_NO_MATCH_FACTOR, 1f);
	}

	public static int GetXPValue(CarProfile baseCar, CarProfile fusedCar)
	{
		return Mathf.RoundToInt(GetMatchFactor(baseCar, fusedCar) * Value(fusedCar.GetLevel(), fusedCar));
	}

	public static int GetPriceAmount(CarProfile baseCar, CarProfile fusedCar)
	{
		return Mathf.RoundToInt(Value(baseCar.GetLevel(), fusedCar));
	}

	private static float Value(int level, CarProfile fusedCar)
	{
		KeyValueDatabase kvdb = Databases.KeyValueDB;
		return kvdb.Get(KeyValues.FUSE_BASE_FACTOR, 40f)
			* (1f + kvdb.Get(KeyValues.FUSE_CAR_LEVEL_FACTOR, 0.5f) * (level - 1))
			* (1f + kvdb.Get(KeyValues.FUSE_CAR_RARITY_FACTOR, 0.5f) * (fusedCar.GetBodyConfig().Rarity - 1));
	}
}
