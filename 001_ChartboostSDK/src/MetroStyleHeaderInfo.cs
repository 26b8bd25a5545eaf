using UnityEngine;

/// <summary>
/// Right-aligned white header text in the given font.
/// </summary>
public class MetroStyleHeaderInfo : MetroStyle
{
	private readonly MetroFont _font;

	public MetroStyleHeaderInfo(MetroFont font)
	{
		_font = font;
	}

	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(_font);
			widget.SetColor(Color.white);
			widget.SetAlignment(MetroAlign.Right);
		}
	}
}
