using UnityEngine;

/// <summary>
/// Back button of a header: red with a pressed look, white text.
/// </summary>
public class MetroStyleHeaderBack : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroButton)
		{
			widget.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9HeaderRed));
			((MetroButton)widget).AddPressedBackground(new MetroBackgroundSlice9(MenuSkin.Slice9ButtonPressed));
		}
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontDefault);
			widget.SetColor(Color.white);
		}
	}
}
