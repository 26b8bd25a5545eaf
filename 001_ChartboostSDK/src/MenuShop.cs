/*
 * Builds the shop menu page: a framed, scrollable column with an optional special-offer widget at
 * the top, then one button per shop config, two to a row. Clicking a shop button opens that shop's
 * product list under the shop tab. The special offer is keyed by the GameObject name, which Create
 * sets to "MenuShop". The offer widget removes itself from the layout when its callback fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuShop : MenuContent
{
	MetroButton _selectedButton;

	////
	// MenuContent
	////
	public override MetroWidget Navigation()
	{
		return TitleWithBackButton("txt_navigationShop");
	}
	
	public override void OnBackButton()
	{
		MenuContainer.Instance.ChangeTab( WidgetTabsBar.Tabs.garage );
	}
	
	////
	// Setup
	////
	public static MenuShop Create()
	{
		GameObject go = new GameObject("MenuShop");
		MenuShop menuShop = go.AddComponent<MenuShop>();
		return menuShop.Setup();
	}

	protected override void OnAwake()
	{
		// This runs before base.OnAwake, using the same name key that AddSpecialOffer later passes
		// when building the offer widget.
		SpecialOfferHelper.TryActivateSpecialOffer( name );
		base.OnAwake();
	}
	
	public MenuShop Setup()
	{
		// Root layout
		MetroLayout rootLayout = MetroLayout.Create(Direction.vertical);
		Add(rootLayout);
		
		// "Frame" layout
		MetroLayout layout = MetroLayout.Create(MetroStyle.FramedLayout, Direction.vertical);
		rootLayout.Add(layout);
		
		// Spacer
		rootLayout.Add(MetroSpacer.Create().SetFixedSize(0.1f));
		
		// Viewport
		MetroViewport viewport = MetroViewport.Create(14);
		viewport.SetPadding(0, 0.075f);
		layout.Add(viewport);
		
		// Slider with the special offer and shop buttons
		MetroSlider slider = MetroSlider.Create(Direction.vertical, 3f, true);
		viewport.Add(slider);

		// The offer is added before the shop buttons, so it sits above them in the slider.
		AddSpecialOffer( slider );
		AddShopButtons( slider );
		return this;
	}

	void AddShopButtons( MetroSlider slider )
	{
		// A new row starts whenever the previous one is full. With five configs, the rows hold 2,
		// 2 and 1 buttons.
		MetroLayout row = null;
		int count = 0;
		foreach (ShopConfig config in Databases.ShopDB.GetConfigs())
		{
			// Add a row-layout to store every two shop-buttons
			if (row == null)
			{
				row = MetroLayout.Create(Direction.horizontal);
				slider.Add(row);
			}

			// Each click delegate captures its own copy, so every button opens the shop it was
			// built for, not the last config iterated.
			ShopConfig shopCopy = config;

			// Shop-button
			MetroButton btn = MetroButton.Create(MetroStyle.StoreItem);
			btn.OnButtonClicked += delegate {
				MenuContainer.Instance.AddContent( MenuShopProducts.Create(shopCopy.ShopID), WidgetTabsBar.Tabs.shop, true );
			};
			row.Add(btn);

			// Button label
			MetroLabel label = MetroLabel.Create(config.Title);
			label.SetOffset(new Vector3(0, -0.85f, 0));
			label.SetFont(MenuSkin.FontBig);

			// Icon
			MetroIcon icon = MetroIcon.Create(config.Icon);
			// With an icon, the label hangs off the icon at its offset; without one, the label
			// goes directly on the button.
			if (icon != null)
			{
				btn.Add(icon);
				icon.Add(label);
			}
			else
			{
				// Some buttons may not have icons, if none exist then use the labels directly for the buttons
				btn.Add(label);
			}

			count++;

			// Reset the row-layout after every two layouts
			if (count % 2 == 0)
				row = null;
		}
	}

	void AddSpecialOffer( MetroSlider slider )
	{
		WidgetSpecialOffer offerWidget = null;
		// The lambda reads offerWidget when it runs, which is after the assignment, so it removes
		// the widget just created. A null result adds nothing to the slider.
		offerWidget = SpecialOfferHelper.CreateSpecialOfferWidget( this.name, (SpecialOffer so) =>
		                   {
			RemoveSpecialOffer( offerWidget );
		} );

		if (offerWidget != null)
		{
			slider.Add( offerWidget );
		}
	}

	void RemoveSpecialOffer( WidgetSpecialOffer widget )
	{
		if (widget != null)
		{
			// The parent is read before removal so it can be reflowed afterward to close the gap.
			MetroWidget parent = widget.Parent;
			widget.Remove().Destroy();
			parent.Reflow();
		}
	}
}
