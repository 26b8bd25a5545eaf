/*
 * Styles labels with the small font, in white or in gold, and with the given alignment; any other
 * widget gets a display frame and 0.1 padding.
 */
using UnityEngine;

/// <summary>
/// Account texts aligned as given, gold when highlighted; other widgets framed.
/// </summary>
public class MetroStyleCloudOptions : MetroStyle
{
	private readonly MetroAlign _alignment;
	private readonly bool _highlight;

	public MetroStyleCloudOptions(MetroAlign alignment, bool highlight)
	{
		_alignment = alignment;
		_highlight = highlight;
	}

	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontSmall);
			// The text is gold only when the style is built with highlight set to true.
			widget.SetColor(_highlight ? MenuSkin.ColorGold : Color.white);
			widget.SetAlignment(_alignment);
		}
		else
		{
			widget.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9DisplayFrame));
			widget.SetPadding(0.1f);
		}
	}
}
