using UnityEngine;

/// <summary>
/// Showroom header: beige background, medium brown text.
/// </summary>
public class MetroStyleShowroomHeader : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontMedium);
			widget.SetColor(MenuSkin.ColorBrown);
		}
		else
		{
			widget.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9HeaderBeige));
		}
	}
}
