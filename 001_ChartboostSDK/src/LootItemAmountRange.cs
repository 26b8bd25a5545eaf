/// <summary>
/// A range of amounts of one loot item.
/// </summary>
public class LootItemAmountRange
{
	public LootItemAmountRange(LootItem lootItem, int minAmount, int maxAmount)
	{
		LootItem = lootItem;
		MinAmount = minAmount;
		MaxAmount = maxAmount;
	}

	public LootItem LootItem { get; private set; }

	public int MinAmount { get; private set; }

	public int MaxAmount { get; private set; }
}
