using UnityEngine;

/// <summary>
/// Popup title in the big font and the given colour.
/// </summary>
public class MetroStylePopupTitle : MetroStyle
{
	private readonly Color _color;

	public MetroStylePopupTitle(Color color)
	{
		_color = color;
	}

	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontBig);
			widget.SetColor(_color);
		}
	}
}
