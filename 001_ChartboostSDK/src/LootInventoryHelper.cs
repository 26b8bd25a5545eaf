using System.Collections.Generic;

/// <summary>
/// Loot changes on the local player's inventory.
/// </summary>
public static class LootInventoryHelper
{
	private static LootInventory Inventory
	{
		get { return AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory; }
	}

	public static void Add(LootItemAmount loot)
	{
		Inventory.Add(loot);
	}

	/// <summary>
	/// Spends the price and raises OnExpense; false, with nothing spent, when it can't be afforded.
	/// </summary>
	public static bool Expense(LootItemAmount price)
	{
		if (!Inventory.CanAfford(price))
		{
			return false;
		}
		Inventory.Add(new LootItemAmount(price.LootItemId, -price.Amount));
		GameEvents.OnExpense(price);
		return true;
	}

	/// <summary>
	/// Spends every price, or none and false when one can't be afforded.
	/// </summary>
	public static bool Expense(List<LootItemAmount> prices)
	{
		if (!prices.TrueForAll(Inventory.CanAfford))
		{
			return false;
		}
		prices.ForEach(price => Expense(price));
		return true;
	}

	public static int AmountMissing(LootItem lootItem)
	{
		return Inventory.AmountMissing(lootItem.Id);
	}
}
