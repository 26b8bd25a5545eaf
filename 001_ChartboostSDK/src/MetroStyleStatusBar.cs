using UnityEngine;

/// <summary>
/// Status bar: the HUD background with a thin margin.
/// </summary>
public class MetroStyleStatusBar : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		if (!(widget is MetroLabel))
		{
			widget.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9HudBackground));
			widget.SetPadding(0.05f);
		}
	}
}
