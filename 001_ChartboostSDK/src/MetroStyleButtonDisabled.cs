/*
 * Styles a button and its labels as disabled: a grey button background and grey text in the
 * default font.
 */
using UnityEngine;

/// <summary>
/// Greyed button with no pressed look.
/// </summary>
public class MetroStyleButtonDisabled : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		// No pressed background is added here, unlike pressable button styles.
		if (widget is MetroButton)
		{
			widget.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Button));
			widget.SetColor(MenuSkin.ColorButtonDisabled);
		}
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontDefault);
			widget.SetColor(MenuSkin.ColorButtonGray);
		}
	}
}
