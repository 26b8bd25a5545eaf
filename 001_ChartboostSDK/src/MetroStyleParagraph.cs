using UnityEngine;

/// <summary>
/// Body text in the default font and the given colour.
/// </summary>
public class MetroStyleParagraph : MetroStyle
{
	private readonly Color _color;

	public MetroStyleParagraph(Color color)
	{
		_color = color;
	}

	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontDefault);
			widget.SetColor(_color);
		}
	}
}
