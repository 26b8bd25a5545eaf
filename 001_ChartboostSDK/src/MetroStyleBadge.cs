using UnityEngine;

/// <summary>
/// Red tag with very small white text.
/// </summary>
public class MetroStyleBadge : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontVerySmall);
			widget.SetColor(Color.white);
		}
		else
		{
			widget.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9MenuTag));
			widget.SetColor(MenuSkin.ColorButtonRed);
		}
	}
}
