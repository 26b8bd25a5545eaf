/*
 * Grants the starting car to a brand-new profile and returns the rewards given. A profile with any
 * XP or any car is refused with an empty list. The reward id comes from the key-value DB. If it
 * produces no rewards, a car is built with the configured body rarity (default 3) and add-on
 * counts from a JSON object, then wrapped as a single wood-container reward. Either way the
 * rewards are redeemed into the profile before being returned.
 */
using System.Collections.Generic;
using System.Collections;

public static class InitOp
{
	public static List<Reward> Execute()
	{
		PlayerProfile profile = GameStateLocalManager.Instance.State.Profile;
		if (profile.XP.Value > 0 || profile.CarInventory.Count > 0)
		{
			UnityEngine.Debug.LogWarning("Cannot execute init op on non-empty profile.");
			return new List<Reward>();
		}

		string rewardId = Databases.KeyValueDB.Get(KeyValues.FIRST_CAR_REWARD_ID, string.Empty);
		List<Reward> ret = RewardFactory.Create(rewardId, false);

		if (ret.Count == 0)
		{
			UnityEngine.Debug.LogWarning("KeyValues FIRST_CAR_REWARD_ID is ignored... " + rewardId);

			int rarity = Databases.KeyValueDB.Get<int>(KeyValues.FIRST_CAR_BODY_RARITY, 3);
			// The JSON object maps add-on category names to counts.
			Hashtable table = MiniJsonExtensions.hashtableFromJson(Databases.KeyValueDB.Get(KeyValues.FIRST_CAR_ADDONS, string.Empty));
			Dictionary<AddOnCategory, int> categories = new Dictionary<AddOnCategory, int>();
			foreach(DictionaryEntry entry in table)
			{
				AddOnCategory cat = EnumUtil.Parse(entry.Key as string, AddOnCategory.invalid);
				// Keys that don't parse to a category are dropped.
				if (cat != AddOnCategory.invalid) {
					categories[cat] = JsonUtil.ToInt(entry.Value);
				}
			}
			CarProfile car = CarProfileFactory.CreateBasedOnRarity(rarity, categories, false);

			ret = new List<Reward>();
			ret.Add(new Reward(ContainerType.wood, null, null, car));
		}
		RewardHelper.Redeem(ret, profile);
		return ret;
	}
}
