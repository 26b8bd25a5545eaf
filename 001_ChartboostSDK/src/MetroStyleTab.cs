/*
 * Styles tabs from one flag fixed at construction: a button gets the active or plain tab
 * background, and a label gets small white or light-brown text.
 */
using UnityEngine;

/// <summary>
/// Tab button, lit when selected.
/// </summary>
public class MetroStyleTab : MetroStyle
{
	private readonly bool _selected;

	public MetroStyleTab(bool selected)
	{
		_selected = selected;
	}

	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroButton)
		{
			// The pressed background is the same whether or not the tab is selected.
			widget.AddBackground(new MetroBackgroundSlice9(_selected ? MenuSkin.Slice9TabActive : MenuSkin.Slice9Tab));
			((MetroButton)widget).AddPressedBackground(new MetroBackgroundSlice9(MenuSkin.Slice9TabPressed));
		}
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontSmall);
			widget.SetColor(_selected ? Color.white : MenuSkin.ColorLightBrown);
		}
	}
}
