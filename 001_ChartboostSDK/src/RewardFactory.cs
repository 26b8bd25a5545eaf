/*
 * Turns reward rows into Reward objects. Create by id looks up the rows, the list overload applies
 * the strategy, and the private per-row Create switches on RecipeType, recursing for rewardId
 * recipes. CreateWidget wraps a reward for display and turns containers into buttons that reveal
 * their content when tapped.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Makes rewards from the Rewards table. Cars are made at once (with the level lock when asked), so
/// what is shown is what is redeemed.
/// </summary>
public static class RewardFactory
{
	/// <summary>
	/// Empty for an unknown id.
	/// </summary>
	public static List<Reward> Create(string rewardId, bool useLevelLock = true)
	{
		List<RewardConfig> rows = Databases.RewardDB.GetConfigs(rewardId);
		// An empty id means no reward and is not logged; only an unknown non-empty id warns.
		if (rows.Count == 0 && !string.IsNullOrEmpty(rewardId))
		{
			SilentDebug.LogWarning("Unknown reward id: " + rewardId);
		}
		return Create(rows, useLevelLock);
	}

	public static List<Reward> Create(List<RewardConfig> rows, bool useLevelLock)
	{
		List<Reward> rewards = new List<Reward>();
		// Only the first row's Strategy counts. With random, a single row is kept, picked by
		// Weight; if Pick gives null, no reward results.
		if (rows.Count > 0 && rows[0].Strategy == RewardStrategy.random)
		{
			WeightedList<RewardConfig> weighted = new WeightedList<RewardConfig>();
			rows.ForEach(row => weighted.Add(row, row.Weight));
			RewardConfig picked = weighted.Pick();
			rows = picked != null ? new List<RewardConfig> { picked } : new List<RewardConfig>();
		}

		foreach (RewardConfig row in rows)
		{
			Create(row, useLevelLock, rewards);
		}
		return rewards;
	}

	private static void Create(RewardConfig row, bool useLevelLock, List<Reward> rewards)
	{
		// The recipe is parsed once before the switch, even for rewardId rows, whose Recipe is an
		// id rather than JSON.
		Hashtable recipe = row.Recipe.hashtableFromJson();
		switch (row.RecipeType)
		{
		case RewardRecipeType.rewardId:
			// A rewardId recipe names another RewardID; its rewards join this list, and that id's
			// own strategy is applied again.
			rewards.AddRange(Create(row.Recipe, useLevelLock));
			break;
		case RewardRecipeType.loot:
			LootItemAmount loot = new LootItemAmount();
			loot.ApplyJsonData(recipe);
			rewards.Add(new Reward(row.ContainerType, loot, null, null));
			break;
		case RewardRecipeType.variableLoot:
			rewards.Add(new Reward(row.ContainerType, null, VariableLootItem.FromJsonData(recipe), null));
			break;
		case RewardRecipeType.randomCar:
			Dictionary<AddOnCategory, int> categories = new Dictionary<AddOnCategory, int>();
			foreach (DictionaryEntry entry in recipe.ExtractHashtable("AddOns", new Hashtable()))
			{
				// Category names that fail to parse become invalid and are dropped.
				AddOnCategory category = EnumUtil.Parse(entry.Key as string, AddOnCategory.invalid);
				if (category != AddOnCategory.invalid)
				{
					categories[category] = JsonUtil.ToInt(entry.Value);
				}
			}
			CarProfile randomCar = CarProfileFactory.CreateBasedOnRarity(recipe.ExtractInt("Rarity", 1), categories, useLevelLock);
			rewards.Add(new Reward(row.ContainerType, null, null, randomCar));
			break;
		case RewardRecipeType.car:
			List<string> addOnIds = new List<string>();
			foreach (object id in recipe.ExtractArrayList("AddOns", new ArrayList()))
			{
				addOnIds.Add(id as string);
			}
			CarProfile car = CarProfileFactory.CreateBasedOnConfigIDs(recipe.ExtractString("BodyID"), addOnIds, useLevelLock);
			rewards.Add(new Reward(row.ContainerType, null, null, car));
			break;
		}
	}

	/// <summary>
	/// A reward as shown; a container shows closed until tapped, then its content, and calls onOpened.
	/// </summary>
	public static MetroWidget CreateWidget(Reward reward, Action onOpened, float width, float height)
	{
		// The smaller side sets the scale so the widget fits both dimensions.
		float scale = Math.Min(width, height);
		if (reward.ContainerType == ContainerType.none)
		{
			return WidgetReward.Create(reward, scale);
		}
		MetroButton button = MetroButton.Create();
		button.Add(WidgetReward.Create(reward, scale));
		button.OnButtonClicked += () =>
		{
			// On tap, the closed widget is swapped for one showing a copy of the reward with
			// ContainerType.none, the widget Replace returns is destroyed, and only then does
			// onOpened run.
			button.Replace(WidgetReward.Create(new Reward(ContainerType.none, reward.Loot, reward.VariableLoot, reward.Car), scale)).Destroy();
			onOpened();
		};
		return button;
	}
}
