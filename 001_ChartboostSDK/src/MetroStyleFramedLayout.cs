/*
 * Adds a display frame to every widget that is not a label; labels are left unchanged.
 */
using UnityEngine;

/// <summary>
/// Framed panel.
/// </summary>
public class MetroStyleFramedLayout : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		if (!(widget is MetroLabel))
		{
			widget.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9DisplayFrame));
		}
	}
}
