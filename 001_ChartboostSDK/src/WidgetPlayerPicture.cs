using UnityEngine;

/// <summary>
/// The player's picture from a URL (the default face until it is in, or without one) in the
/// avatar frame.
/// </summary>
public class WidgetPlayerPicture : MetroWidget
{
	private const long CacheSeconds = 24 * 3600;

	public static WidgetPlayerPicture Create(string url, MetroStretch stretch)
	{
		WidgetPlayerPicture widget = new GameObject(typeof(WidgetPlayerPicture).ToString()).AddComponent<WidgetPlayerPicture>();
		widget.SetConstraint(MetroConstraint.Square);
		widget.Add(MetroPng.CreateFromUrl(url, CacheSeconds, MenuSpriteID.AVATARFACE1).SetStretched(stretch));
		widget.Add(MetroIcon.Create(MenuSpriteID.AVATARFRAME).SetStretched(stretch));
		return widget;
	}
}
