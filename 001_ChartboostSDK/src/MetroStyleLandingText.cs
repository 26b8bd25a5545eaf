using UnityEngine;

/// <summary>
/// Landing text: very big and white.
/// </summary>
public class MetroStyleLandingText : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontVeryBig);
			widget.SetColor(Color.white);
		}
	}
}
