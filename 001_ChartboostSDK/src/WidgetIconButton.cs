/*
 * Builds a menu button whose content row holds an optional icon and label, with an optional price
 * line below it. Both Create overloads end in the style-based Setup, which applies the style and
 * stacks a vertical layout. When a price is given, that layout holds a small top spacer, the
 * horizontal content row and a MetroWidgetInventory cost widget. SetPrice later swaps that cost
 * widget for a new one at the same scale.
 */
using UnityEngine;
using System;

public class WidgetIconButton : MetroButton
{
	MetroWidgetInventory _costWidget;

	/// <summary>
	/// Kept from Setup so SetPrice builds replacement cost widgets at the same scale.
	/// </summary>
	float _priceScale = 0.5f;

	public MetroLabel GetAmountLabel()
	{
		// Returns the first label under the cost widget, or null when the button was built without
		// a price.
		if(_costWidget != null)
			return _costWidget.GetComponentInChildren<MetroLabel>();

		return null;
	}

	public static WidgetIconButton Create(string content, Color color, string iconName, float iconScale, MetroFont font, bool useGlue = false, LootItemAmount price = null, float priceScale = 0.5f)
	{
		var go = new GameObject(typeof(WidgetIconButton).ToString());
		return go.AddComponent<WidgetIconButton>().Setup(content, color, iconName, iconScale, font, useGlue, price, priceScale);
	}
	
	public static WidgetIconButton Create(MetroStyle style, string content, string iconName, float iconScale, bool useGlue = false, LootItemAmount price = null, float priceScale = 0.5f)
	{
		var go = new GameObject(typeof(WidgetIconButton).ToString());
		return go.AddComponent<WidgetIconButton>().Setup(style, content, iconName, iconScale, useGlue, price, priceScale);
	}
	
	private WidgetIconButton Setup(string content, Color color, string iconName, float iconScale, MetroFont font, bool useGlue, LootItemAmount price = null, float priceScale=0.5f)
	{
		MetroStyleMenuButton style = new MetroStyleMenuButton(color, font);

		return Setup(style, content, iconName, iconScale, useGlue, price, priceScale);
	}
	
	private WidgetIconButton Setup(MetroStyle style, string content, string iconName, float iconScale, bool useGlue, LootItemAmount price, float priceScale)
	{
		ChangeStyle(style);

		MetroLayout layout = MetroLayout.Create(Direction.vertical);		
		
		this.Add(layout);

		if(price!=null)
		{
			layout.Add(MetroSpacer.Create( 0.1f )); // hack because it looks too low
		}
		
		MetroWidget buttonContentGlue = null;

		// With glue the row is a MetroGlue, and the icon hugs the left edge. Otherwise the row is
		// a padded layout, and the icon is centred with a light mass.
		if(useGlue)
		{
			buttonContentGlue = MetroGlue.Create(Direction.horizontal);
		}
		else
		{
			buttonContentGlue = MetroLayout.Create(Direction.horizontal);
			buttonContentGlue.SetPadding(1.0f, 0.0f);
		}
		
		layout.Add(buttonContentGlue);

		bool hasIcon = !string.IsNullOrEmpty(iconName);
		
		if(hasIcon)
		{
			MetroIcon icon = MetroIcon.Create(iconName, iconScale);

			if(useGlue)
			{
				icon.SetAlignment(MetroAlign.Left);
				icon.AlignmentOffset -= 0.1f;
			}
			else
			{
				icon.SetAlignment(MetroAlign.Center);
				icon.SetMass(0.3f);
			}

			buttonContentGlue.Add(icon);
		}

		if(!string.IsNullOrEmpty(content))
		{
			Label = MetroLabel.Create(style, content);
			Label.AlignmentOffset = 0.1f;

			buttonContentGlue.Add(Label);
		}

		if(price!=null)
		{
			_priceScale = priceScale;
			// The cost widget uses glue and no truncation, so prices always show in full.
			_costWidget = MetroWidgetInventory.Create(price, _priceScale, Direction.horizontal, true, false);
			layout.Add(_costWidget);
		}

		return this;
	}

	public void SetPrice( LootItemAmount price )
	{
		// Does nothing for a button created without a price, because there is no cost widget to
		// replace.
		if(_costWidget == null || price == null)
			return;

		var newCostWidget = MetroWidgetInventory.Create( price, _priceScale, Direction.horizontal, true, false);

		// The new widget takes the old one's slot in its parent, and the result of Replace is
		// destroyed.
		_costWidget.Parent.Replace(_costWidget, newCostWidget).Destroy();
		_costWidget = newCostWidget;
	}
}
