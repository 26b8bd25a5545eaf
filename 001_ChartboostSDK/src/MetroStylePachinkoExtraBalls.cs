/*
 * Styles the offer button green with the standard and pressed backgrounds, and its labels in the
 * big font and gold; other widgets are left as they are.
 */
using UnityEngine;

/// <summary>
/// Extra balls offer: green button, big gold text.
/// </summary>
public class MetroStylePachinkoExtraBalls : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroButton)
		{
			widget.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Button));
			((MetroButton)widget).AddPressedBackground(new MetroBackgroundSlice9(MenuSkin.Slice9ButtonPressed));
			widget.SetColor(MenuSkin.ColorButtonGreen);
		}
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontBig);
			widget.SetColor(MenuSkin.ColorGold);
		}
	}
}
