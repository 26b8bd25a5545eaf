/// <summary>
/// Reward containers (crates) as shown: the sprite "crate" + type, e.g. "crateWood".
/// </summary>
public class WidgetContainer : MetroWidget
{
	public static MetroWidget CreateContainerIcon(ContainerType type, float scale)
	{
		return MetroIcon.Create("crate" + StringUtil.UppercaseFirst(type.ToString()), scale);
	}
}
