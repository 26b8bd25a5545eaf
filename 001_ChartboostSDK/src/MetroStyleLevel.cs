using UnityEngine;

/// <summary>
/// Level text in the given font and the level colour.
/// </summary>
public class MetroStyleLevel : MetroStyle
{
	private readonly MetroFont _font;

	public MetroStyleLevel(MetroFont font)
	{
		_font = font;
	}

	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(_font);
			widget.SetColor(MenuSkin.ColorLevel);
		}
	}
}
