using UnityEngine;

/// <summary>
/// Amount text of a loot item: gold and bucks in their colours.
/// </summary>
public class MetroStyleWidgetInventory : MetroStyle
{
	private readonly string _lootId;
	private readonly MetroFont _font;

	public MetroStyleWidgetInventory(string lootId, MetroFont font)
	{
		_lootId = lootId;
		_font = font;
	}

	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(_font);
			widget.SetColor(_lootId == LootItemFactory.LOOT_GOLD ? MenuSkin.ColorGold : _lootId == LootItemFactory.LOOT_BUCK ? MenuSkin.ColorCashGreen : Color.white);
		}
	}
}
