/// <summary>
/// A kind of loot: its id, the localization key of its name and its sprite.
/// </summary>
public class LootItem
{
	public LootItem(string id, string label, string sprite)
	{
		Id = id;
		Label = label;
		Sprite = sprite;
	}

	public string Id { get; private set; }

	public string Label { get; private set; }

	public string Sprite { get; private set; }
}
