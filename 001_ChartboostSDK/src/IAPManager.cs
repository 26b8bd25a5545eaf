using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In-app purchases through the app store. The products are ProductDB's IAP entries; their rewards
/// are granted only when the store reports the purchase paid.
/// </summary>
public class IAPManager : DontDestroyAutoSingleton<IAPManager>
{
	protected override void OnEnable()
	{
		base.OnEnable();
		AppStore.PurchaseSucceededEvent += OnStorePurchaseSucceeded;
		AppStore.PurchaseFailedEvent += OnStorePurchaseFailed;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		AppStore.PurchaseSucceededEvent -= OnStorePurchaseSucceeded;
		AppStore.PurchaseFailedEvent -= OnStorePurchaseFailed;
	}

	public void Buy(GameIAP iap)
	{
		AppStore.Purchase(iap.IAPID);
	}

	/// <summary>
	/// The store's localized price; null while the store lists none.
	/// </summary>
	public string GetPurchasePriceString(GameIAP iap)
	{
		return AppStore.GetPrice(iap.IAPID);
	}

	public GameIAP GetPurchaseByProductId(string productId)
	{
		return Databases.ProductDB.GetConfig(productId).IAP;
	}

	public bool IsProductReady(GameIAP iap)
	{
		return GetPurchaseByIAPID(iap.IAPID) != null;
	}

	/// <summary>
	/// While the gas capacity is below ENERGY_MAX_CAPACITY.
	/// </summary>
	public bool IsGasCapacityUpgradeAvailable()
	{
		BasicTimeVariableValue gas = AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.VariableInventory[LootItemFactory.LOOT_GAS];
		return gas.MaxValue < Databases.KeyValueDB.Get(KeyValues.ENERGY_MAX_CAPACITY, 15);
	}

	private GameIAP GetPurchaseByIAPID(string iapId)
	{
		ProductConfig product = Databases.ProductDB.GetConfigs().Find(pc => pc.IAP != null && pc.IAP.IAPID == iapId);
		return product != null ? product.IAP : null;
	}

	private void OnStorePurchaseSucceeded(string iapId)
	{
		GameIAP iap = GetPurchaseByIAPID(iapId);
		if (iap == null)
		{
			OnStorePurchaseFailed(iapId, "unknown product");
			return;
		}
		List<Reward> rewards = iap.GetRewards();
		RewardHelper.Redeem(rewards, AutoSingleton<GameStateLocalManager>.Instance.State.Profile);
		GameEvents.OnIAPPurchase(iap, string.Empty, false, false);
		SystemEvents.OnPurchaseSuccessful(iap, rewards);
	}

	private void OnStorePurchaseFailed(string iapId, string error)
	{
		Debug.LogWarning("Purchase of " + iapId + " failed: " + error);
		PopupMessage popup = MetroMenuPage.Create<PopupMessage>().Setup("txt_purchaseFailedTitle", "txt_purchaseFailedMsg");
		AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
		SystemEvents.OnPurchaseFailed(error);
	}
}
