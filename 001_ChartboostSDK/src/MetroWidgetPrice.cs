using UnityEngine;

/// <summary>
/// Price tag: the loot icon and the amount, times the count, glued together.
/// </summary>
public class MetroWidgetPrice : MetroWidget
{
	public static MetroWidgetPrice Create(LootItemAmount price, float scale, int count, Direction direction)
	{
		GameObject go = new GameObject(typeof(MetroWidgetPrice).ToString());
		MetroWidgetPrice widget = go.AddComponent<MetroWidgetPrice>();
		widget.Add(MetroWidgetInventory.Create(new LootItemAmount(price.LootItem.Id, price.Amount * count), scale, direction, true));
		return widget;
	}
}
