/// <summary>
/// An amount of one loot item, saved as {"LootItemId", "Amount"}. Equal when both match.
/// </summary>
public class LootItemAmount : CustomDataNode<LootItemAmount>
{
	/// <summary>
	/// Both values are child nodes named LootItemId and Amount, so they are saved and synced with
	/// this node.
	/// </summary>
	private readonly StringDataNode _lootItemId;
	private readonly IntDataNode _amount;

	/// <summary>
	/// Starts with an empty id and an amount of 0.
	/// </summary>
	public LootItemAmount() : this(string.Empty, 0)
	{
	}

	public LootItemAmount(LootItem lootItem, int amount) : this(lootItem.Id, amount)
	{
	}

	public LootItemAmount(string lootItemId, int amount) : base(false)
	{
		_lootItemId = AddChild("LootItemId", new StringDataNode(lootItemId, false));
		_amount = AddChild("Amount", new IntDataNode(amount, false));
	}

	public string LootItemId { get { return _lootItemId.Value; } }

	/// <summary>
	/// Builds a new LootItem from the id on every read.
	/// </summary>
	public LootItem LootItem { get { return LootItemFactory.Create(_lootItemId.Value); } }

	public int Amount { get { return _amount.Value; } }

	public void SetAmount(int amount)
	{
		_amount.Value = amount;
	}

	public override bool Equals(object obj)
	{
		LootItemAmount other = obj as LootItemAmount;
		return other != null && other.LootItemId == LootItemId && other.Amount == Amount;
	}

	public override int GetHashCode()
	{
		// Uses both fields, like Equals, so equal amounts hash alike; the ?? keeps a null id from
		// throwing.
		return (LootItemId ?? string.Empty).GetHashCode() ^ Amount;
	}
}
