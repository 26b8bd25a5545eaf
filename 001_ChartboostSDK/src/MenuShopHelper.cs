/*
 * Routes a failed purchase to a popup: a no-gas popup, or a not-enough-gold or not-enough-bucks
 * message whose shop button opens the matching shop products. ShowShopProducts opens that product
 * list directly when the menu container exists; otherwise it loads the menu first and then opens
 * the shop.
 */
using UnityEngine;
using System.Collections.Generic;

public static class MenuShopHelper
{
	public static void HandleCantAfford( LootItemAmount price, System.Action onSuccess )
	{
		HandleCantAfford( new List<LootItemAmount>() { price }, onSuccess );
	}

	public static void HandleCantAfford( IEnumerable<LootItemAmount> prices, System.Action onSuccess )
	{
		// The flags accumulate over all prices, and gas is checked before gold. Example: a gas
		// price and a gold price, both unaffordable, set both flags, but only PopupNoGas is shown.
		bool nogas = false;
		bool nogold = false;
		foreach (LootItemAmount price in prices)
		{
			bool canAfford = AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.CanAfford( price );
			
			nogas = nogas || (!canAfford && price.LootItem.Id == LootItemFactory.LOOT_GAS);
			nogold = nogold || (!canAfford && price.LootItem.Id == LootItemFactory.LOOT_GOLD);
		}

		if (nogas == true)
		{
			PopupNoGas popup = MetroMenuPage.Create<PopupNoGas>().Setup( onSuccess );
			AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
		}
		else if (nogold == true)
		{

			System.Action onShopSuccess = delegate()
			{
				ShowShopProducts("gold", onSuccess);
			};

			PopupMessage popup = MetroMenuPage.Create<PopupMessage>().Setup("txt_popupNotEnoughGoldTitle", "txt_popupNotEnoughGoldMsg", "txt_popupNotEnoughButtonShop", onShopSuccess );
			popup.AddPopupCloseButton();
			AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
		}
		else
		{
			// Any case with neither flag set falls through to the bucks message.
			System.Action onShopSuccess = delegate()
			{
				ShowShopProducts("buck", onSuccess);
			};

			PopupMessage popup = MetroMenuPage.Create<PopupMessage>().Setup("txt_popupNotEnoughBucksTitle", "txt_popupNotEnoughBucksMsg", "txt_popupNotEnoughButtonShop", onShopSuccess );
			popup.AddPopupCloseButton();
			AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
		}
	}

	public static void ShowShopProducts( string shopId, System.Action onSuccess )
	{
		if (MenuContainer.IsInstantiated())
		{
			// The success callback is handed to the products page here.
			MenuContainer.Instance.AddContent(MenuShopProducts.Create(shopId, onSuccess), WidgetTabsBar.Tabs.shop, true);
		}
		else
		{
			// The menu is not loaded yet, so load it first and then open the shop
			AutoSingleton<LoadingManager>.Instance.Load( new LoadConfigMenu( () =>
			{
				MenuContainer.Instance.AddContent(MenuShopProducts.Create(shopId), WidgetTabsBar.Tabs.shop, true);
			} ));
		}
	}
}
