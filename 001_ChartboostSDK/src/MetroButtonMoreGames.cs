using UnityEngine;

/// <summary>
/// The "more games" banner of the options page: a button showing the banner art.
/// </summary>
public class MetroButtonMoreGames : MetroButton
{
	public static MetroWidget CreateBanner()
	{
		GameObject go = new GameObject(typeof(MetroButtonMoreGames).ToString());
		MetroButtonMoreGames banner = go.AddComponent<MetroButtonMoreGames>();
		banner.ChangeStyle(MetroStyle.Transparent);
		MetroIcon art = MetroIcon.Create(MenuSpriteID.MOREGAMESBUTTON);
		if (art != null)
		{
			art.SetStretched(MetroStretch.fullRatio);
			banner.Add(art);
		}
		return banner;
	}
}
