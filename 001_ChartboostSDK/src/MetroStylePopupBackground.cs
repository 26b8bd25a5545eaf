/*
 * Adds the nine-slice popup background to any widget that is not a label; labels stay unchanged.
 */
using UnityEngine;

/// <summary>
/// Popup background.
/// </summary>
public class MetroStylePopupBackground : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		if (!(widget is MetroLabel))
		{
			widget.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9PopupBackground));
		}
	}
}
