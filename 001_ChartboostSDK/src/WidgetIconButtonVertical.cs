/*
 * Builds a menu button that stacks a bottom-aligned icon, a label and a trailing spacer in a
 * padded vertical column. The colour-and-font Create path makes a MetroStyleMenuButton and then
 * shares the style-based Setup.
 */
using UnityEngine;

public class WidgetIconButtonVertical : MetroButton
{
	public static WidgetIconButtonVertical Create(string content, Color color, string iconName, float iconScale, MetroFont font)
	{
		var go = new GameObject(typeof(WidgetIconButton).ToString());
		return go.AddComponent<WidgetIconButtonVertical>().Setup(content, color, iconName, iconScale, font);
	}
	
	public static WidgetIconButtonVertical Create(MetroStyle style, string content, string iconName, float iconScale)
	{
		var go = new GameObject(typeof(WidgetIconButton).ToString());
		return go.AddComponent<WidgetIconButtonVertical>().Setup(style, content, iconName, iconScale);
	}
	
	private WidgetIconButtonVertical Setup(string content, Color color, string iconName, float iconScale, MetroFont font)
	{
		MetroStyleMenuButton style = new MetroStyleMenuButton(color, font);
		
		return Setup(style, content, iconName, iconScale);
	}
	
	private WidgetIconButtonVertical Setup(MetroStyle style, string content, string iconName, float iconScale)
	{
		ChangeStyle(style);

		MetroWidget buttonContentGlue = null;

		buttonContentGlue = MetroLayout.Create(Direction.vertical);
		buttonContentGlue.SetPadding( 0.1f, 0.1f);


		this.Add(buttonContentGlue);

		// The icon is skipped for a null or empty name.
		bool hasIcon = !string.IsNullOrEmpty(iconName);
		
		if(hasIcon)
		{
			MetroIcon icon = MetroIcon.Create(iconName, iconScale);

			icon.SetAlignment(MetroAlign.Bottom);

			buttonContentGlue.Add(icon);
		}

		// Unlike WidgetIconButton, the label is always created, even for empty content.
		Label = MetroLabel.Create(style, content);
		buttonContentGlue.Add(Label);

		buttonContentGlue.Add( MetroSpacer.Create( 0.18f));

		return this;
	}
}
