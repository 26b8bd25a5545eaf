/*
 * Gives a button a slice-9 background tinted in the given colour, with a pressed look, and gives a
 * label the given font in white.
 */
using UnityEngine;

/// <summary>
/// Coloured slice-9 button with a pressed look; its caption in the font, white.
/// </summary>
public class MetroStyleMenuButton : MetroStyle
{
	private readonly Color _color;
	private readonly MetroFont _font;

	public MetroStyleMenuButton(Color color, MetroFont font)
	{
		_color = color;
		_font = font;
	}

	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroButton)
		{
			widget.SetPadding(Padding(), 0.1f);
			widget.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Button));
			((MetroButton)widget).AddPressedBackground(new MetroBackgroundSlice9(MenuSkin.Slice9ButtonPressed));
			// Comes after AddBackground because SetColor tints only the backgrounds already
			// attached.
			widget.SetColor(_color);
		}
		if (widget is MetroLabel)
		{
			widget.SetFont(_font);
			widget.SetColor(Color.white);
		}
	}

	/// <summary>
	/// Horizontal button padding that subclasses can override; vertical padding stays 0.1.
	/// </summary>
	protected virtual float Padding()
	{
		return 0.1f;
	}
}
