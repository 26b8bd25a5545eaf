using System.Collections.Generic;

/// <summary>
/// Grants rewards to a profile: loot, variable loot, and cars through CarManager, whose bodies the
/// showroom then counts as encountered.
/// </summary>
public static class RewardHelper
{
	public static void Redeem(List<Reward> rewards, PlayerProfile profile)
	{
		profile.ExecuteTxn(() =>
		{
			foreach (Reward reward in rewards)
			{
				Redeem(reward, profile);
			}
		});
	}

	public static void Redeem(Reward reward, PlayerProfile profile)
	{
		profile.ExecuteTxn(() =>
		{
			if (reward.ContainsLoot())
			{
				profile.LootInventory.Add(reward.Loot);
			}
			if (reward.ContainsVariableLoot())
			{
				profile.LootInventory.Apply(reward.VariableLoot);
			}
			if (reward.ContainsCar())
			{
				AutoSingleton<CarManager>.Instance.AddCar(reward.Car);
				profile.ShowroomInventory.Encounter(reward.Car.GetBodyConfig());
			}
		});
	}
}
