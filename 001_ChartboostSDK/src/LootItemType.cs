/// <summary>
/// Loot item kinds, with invalid last at 5 after gas at 4.
/// </summary>
public enum LootItemType
{
    buck,
    gold,
    token,
    slot,
    gas,
    invalid,
}
