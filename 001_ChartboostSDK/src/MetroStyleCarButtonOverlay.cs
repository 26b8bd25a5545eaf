using UnityEngine;

/// <summary>
/// White small text laid over car buttons and empty lists.
/// </summary>
public class MetroStyleCarButtonOverlay : MetroStyle
{
	public override void Apply(MetroWidget widget)
	{
		if (widget is MetroLabel)
		{
			widget.SetFont(MenuSkin.FontSmall);
			widget.SetColor(Color.white);
		}
	}
}
