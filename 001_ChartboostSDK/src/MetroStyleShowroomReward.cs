using UnityEngine;

/// <summary>
/// Showroom reward text: small and gold.
/// </summary>
public class MetroStyleShowroomReward : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontSmall);
			widget.SetColor(MenuSkin.ColorGold);
		}
	}
}
