using UnityEngine;

/// <summary>
/// Account card: brown small text on a white header.
/// </summary>
public class MetroStyleMultipleIdentities : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontSmall);
			widget.SetColor(MenuSkin.ColorBrown);
		}
		else
		{
			widget.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9HeaderWhite));
			widget.SetPadding(0.1f);
		}
	}
}
