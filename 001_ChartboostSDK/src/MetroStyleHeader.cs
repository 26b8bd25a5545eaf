using UnityEngine;

/// <summary>
/// Header: framed header background, medium white text.
/// </summary>
public class MetroStyleHeader : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontMedium);
			widget.SetColor(Color.white);
		}
		else
		{
			widget.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9HeaderFrame));
		}
	}
}
