/// <summary>
/// The loot ids (the LootItemType names) and the items made from them.
/// </summary>
public static class LootItemFactory
{
	public static readonly string LOOT_BUCK = LootItemType.buck.ToString();
	public static readonly string LOOT_GOLD = LootItemType.gold.ToString();
	public static readonly string LOOT_TOKEN = LootItemType.token.ToString();
	public static readonly string LOOT_GARAGE_SLOT = LootItemType.slot.ToString();
	public static readonly string LOOT_GAS = LootItemType.gas.ToString();

	/// <summary>
	/// "gas" gives the label "txt_lootGas" and the sprite "lootGas".
	/// </summary>
	public static LootItem Create(string id)
	{
		string name = StringUtil.UppercaseFirst(id);
		return new LootItem(id, "txt_loot" + name, "loot" + name);
	}
}
