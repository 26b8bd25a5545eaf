using UnityEngine;

/// <summary>
/// Big number in the given colour and scale.
/// </summary>
public class MetroStyleNumber : MetroStyle
{
	private readonly Color _color;
	private readonly float _scale;

	public MetroStyleNumber(Color color, float scale)
	{
		_color = color;
		_scale = scale;
	}

	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontBig);
			widget.SetColor(_color);
			widget.SetScale(_scale);
		}
	}
}
