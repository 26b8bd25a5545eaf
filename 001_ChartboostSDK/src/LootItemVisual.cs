using UnityEngine;

/// <summary>
/// A loot item's sprite on its own GameObject, at the given scale.
/// </summary>
public class LootItemVisual : MonoBehaviour
{
	public static LootItemVisual Create(LootItem lootItem, float scale)
	{
		GameObject go = new GameObject(lootItem.Sprite);
		go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(lootItem.Sprite);
		go.transform.localScale = Vector3.one * scale;
		return go.AddComponent<LootItemVisual>();
	}
}
