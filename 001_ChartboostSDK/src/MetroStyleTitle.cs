using UnityEngine;

/// <summary>
/// Title text: big and white.
/// </summary>
public class MetroStyleTitle : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontBig);
			widget.SetColor(Color.white);
		}
	}
}
