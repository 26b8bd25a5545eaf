/*
 * Styles a sort tab. Buttons get 0.05 padding and the active or plain tab background, with the
 * same pressed look either way. Labels are very small, white when highlighted and light brown
 * otherwise.
 */
using UnityEngine;

/// <summary>
/// Small sorting button, lit when highlighted.
/// </summary>
public class MetroStyleOrderingButton : MetroStyle
{
	private readonly bool _highlighted;

	public MetroStyleOrderingButton(bool highlighted)
	{
		_highlighted = highlighted;
	}

	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroButton)
		{
			widget.SetPadding(0.05f);
			widget.AddBackground(new MetroBackgroundSlice9(_highlighted ? MenuSkin.Slice9TabActive : MenuSkin.Slice9Tab));
			((MetroButton)widget).AddPressedBackground(new MetroBackgroundSlice9(MenuSkin.Slice9TabPressed));
		}
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontVerySmall);
			widget.SetColor(_highlighted ? Color.white : MenuSkin.ColorLightBrown);
		}
	}
}
