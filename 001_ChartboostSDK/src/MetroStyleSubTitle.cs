using UnityEngine;

/// <summary>
/// Subtitle text: medium and white.
/// </summary>
public class MetroStyleSubTitle : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontMedium);
			widget.SetColor(Color.white);
		}
	}
}
