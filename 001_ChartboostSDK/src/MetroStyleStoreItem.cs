using UnityEngine;

/// <summary>
/// Shop entry: framed button with a pressed look, medium brown text.
/// </summary>
public class MetroStyleStoreItem : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroButton)
		{
			widget.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9DisplayFrame));
			((MetroButton)widget).AddPressedBackground(new MetroBackgroundSlice9(MenuSkin.Slice9EmptySlotPressed));
			widget.SetPadding(0.1f);
		}
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontMedium);
			widget.SetColor(MenuSkin.ColorBrown);
		}
	}
}
