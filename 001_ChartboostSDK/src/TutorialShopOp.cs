/*
 * Grants the shop-tutorial reward set in the key-value DB. If the player already holds at least
 * the granted amount of any loot reward, nothing is given and an empty list is returned. Otherwise
 * every reward is redeemed and returned.
 */
using System.Collections.Generic;

public static class TutorialShopOp
{
	public static List<Reward> Execute()
	{
		string rewardId = Databases.KeyValueDB.Get(KeyValues.SHOP_TUTORIAL_REWARD_ID, string.Empty);
		List<Reward> rewards = RewardFactory.Create(rewardId, false);

		PlayerProfile profile = GameStateLocalManager.Instance.State.Profile;
		LootInventory inventory = profile.LootInventory;

		foreach (Reward reward in rewards)
		{
			if (reward.Loot != null)
			{
				if (inventory.GetAmount(reward.Loot.LootItemId) >= reward.Loot.Amount)
				{
					UnityEngine.Debug.LogWarning("Cannot execute tutorialshop op on non-empty profile.");
					return new List<Reward>();
				}
			}
		}
		
		RewardHelper.Redeem(rewards, profile);
		return rewards;
	}
}
