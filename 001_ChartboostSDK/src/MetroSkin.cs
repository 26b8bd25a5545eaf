using UnityEngine;

/// <summary>
/// Colours shared by the toolkit's masks and overlays.
/// </summary>
public static class MetroSkin
{
	public static Color DarkMask = new Color(0f, 0f, 0f, 0.75f);
	public static Color SemiTransparent = new Color(0f, 0f, 0f, 0.5f);
}
