using System.Collections;

/// <summary>
/// A change to a time-varying loot item (the gas): refill it to its maximum, raise the maximum by
/// Amount, or add Amount past the maximum (upgrade). JSON: {"LootItemId", "Param", "Amount"}.
/// </summary>
public class VariableLootItem
{
	public enum LootParam
	{
		max,
		refill,
		upgrade,
	}

	public VariableLootItem(string lootItemId, LootParam param, float amount)
	{
		LootItemId = lootItemId;
		Param = param;
		Amount = amount;
	}

	public static VariableLootItem FromJsonData(Hashtable data)
	{
		return new VariableLootItem(data.ExtractString("LootItemId", LootItemFactory.LOOT_GAS),
			EnumUtil.Parse(data.ExtractString("Param"), LootParam.refill), data.ExtractFloat("Amount"));
	}

	public string LootItemId { get; private set; }

	public LootItem LootItem { get { return LootItemFactory.Create(LootItemId); } }

	public LootParam Param { get; private set; }

	public float Amount { get; private set; }
}
