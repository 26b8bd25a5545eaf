using UnityEngine;

/// <summary>
/// Left-aligned small stat text in the given colour.
/// </summary>
public class MetroStyleStats : MetroStyle
{
	private readonly Color _color;

	public MetroStyleStats(Color color)
	{
		_color = color;
	}

	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontSmall);
			widget.SetColor(_color);
			widget.SetAlignment(MetroAlign.Left);
		}
	}
}
