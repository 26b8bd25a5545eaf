using UnityEngine;

/// <summary>
/// One reward as shown: its container, else the loot with its amount, the variable loot's icon, or
/// the car.
/// </summary>
public class WidgetReward : MetroWidget
{
	public static WidgetReward Create(Reward reward, float scale)
	{
		GameObject go = new GameObject(typeof(WidgetReward).ToString());
		WidgetReward widget = go.AddComponent<WidgetReward>();
		widget.Add(CreateContent(reward, scale));
		return widget;
	}

	private static MetroWidget CreateContent(Reward reward, float scale)
	{
		if (reward.ContainerType != ContainerType.none)
		{
			return WidgetContainer.CreateContainerIcon(reward.ContainerType, scale);
		}
		if (reward.ContainsLoot())
		{
			return MetroWidgetInventory.Create(reward.Loot, scale, Direction.horizontal, true);
		}
		if (reward.ContainsVariableLoot())
		{
			return MetroIcon.Create(LootItemVisual.Create(reward.VariableLoot.LootItem, scale).gameObject);
		}
		return WidgetIconCar.Create(reward.Car, false, scale);
	}
}
