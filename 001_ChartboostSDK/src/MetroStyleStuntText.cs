using UnityEngine;

/// <summary>
/// Stunt names: huge and gold.
/// </summary>
public class MetroStyleStuntText : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontHuge);
			widget.SetColor(MenuSkin.ColorGold);
		}
	}
}
