/*
 * Shows one special offer until it is bought or expires. Setup stores the offer, its product's IAP
 * and the onChanged callback, then builds the picture, text column, countdown and price button.
 * Successful purchases are listened to only while the widget is enabled. Either a purchase of this
 * IAP or expiry found in Update ends the widget through Done, which hands the offer to onChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A running special offer: picture, title, description, time left and a buy button for its
/// product. Paid, it shows the rewards; bought or expired, it hands the offer to onChanged.
/// </summary>
public class WidgetSpecialOffer : MetroWidget
{
	/// <summary>
	/// Seven days in seconds: 7 × 24 × 3600 = 604800.
	/// </summary>
	private const long PICTURE_CACHE_SECONDS = 7 * 24 * 3600;

	private SpecialOffer _offer;
	private GameIAP _iap;
	private Action<SpecialOffer> _onChanged;

	public static WidgetSpecialOffer Create(SpecialOffer offer, Action<SpecialOffer> onChanged)
	{
		GameObject go = new GameObject(typeof(WidgetSpecialOffer).ToString());
		return go.AddComponent<WidgetSpecialOffer>().Setup(offer, onChanged);
	}

	private WidgetSpecialOffer Setup(SpecialOffer offer, Action<SpecialOffer> onChanged)
	{
		_offer = offer;
		_onChanged = onChanged;
		ProductConfig product = offer.GetProduct();
		_iap = product.IAP;
		SetFixedSize(1.4f);

		MetroLayout layout = MetroLayout.Create(Direction.horizontal);
		layout.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9HeaderSpecialOffer));
		layout.SetPadding(0.2f);
		Add(layout);

		MetroPng picture = MetroPng.CreateFromUrl(offer.Config.PictureURL, PICTURE_CACHE_SECONDS, product.Icon);
		picture.SetMass(2);
		layout.Add(picture);

		MetroLayout textColumn = MetroLayout.Create(Direction.vertical);
		textColumn.SetPadding(0.2f, 0.1f);
		textColumn.SetMass(5);
		layout.Add(textColumn);
		textColumn.Add(MetroLabel.Create(offer.Config.Title).SetFont(MenuSkin.FontMedium).SetColor(offer.Config.Color).SetAlignment(MetroAlign.Left));
		textColumn.Add(MetroLabel.Create(offer.Config.Description.Localize().Wrap(26)).SetFont(MenuSkin.FontSmall).SetAlignment(MetroAlign.Left));
		// The timer label calls this function again for its text, so the time left stays current.
		// Max shows 0 instead of a negative time once the offer is past its end.
		textColumn.Add(MetroLabelTimer.Create(MetroStyle.Default, () => TimeUtil.FormatEventTimeLeft(Mathf.Max(0f, _offer.GetTimeLeft())))
			.SetFont(MenuSkin.FontSmall).SetAlignment(MetroAlign.Left));

		MetroButton button = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonGreen, MenuSkin.FontDefault));
		button.SetMass(3);
		button.SetPadding(0.1f, 0.4f);
		// When the IAP manager gives no price string (null), the IAP's default price is shown
		// instead.
		button.Add(MetroLabel.Create(AutoSingleton<IAPManager>.Instance.GetPurchasePriceString(_iap) ?? _iap.DefaultPrice).SetFont(MenuSkin.FontMedium));
		button.OnButtonClicked += () => { AutoSingleton<IAPManager>.Instance.Buy(_iap); };
		layout.Add(button);
		return this;
	}

	private void OnEnable()
	{
		SystemEvents.OnPurchaseSuccessfulEvent += OnPurchaseSuccessful;
	}

	private void OnDisable()
	{
		SystemEvents.OnPurchaseSuccessfulEvent -= OnPurchaseSuccessful;
	}

	private void Update()
	{
		// A null _onChanged means Done has already run, so an expired offer is reported once and
		// not again on every later frame.
		if (_onChanged != null && _offer.IsExpired())
		{
			SpecialOfferHelper.GetActiveOffer();
			Done();
		}
	}

	private void OnPurchaseSuccessful(GameIAP iap, List<Reward> rewards)
	{
		// Ignores purchases of other IAPs, a null IAP, and any purchase that arrives after Done.
		if (_onChanged == null || iap == null || iap.IAPID != _iap.IAPID)
		{
			return;
		}
		// The reward popup appears only when OnOfferPurchased returns true; Done runs in either
		// case.
		if (SpecialOfferHelper.OnOfferPurchased(_offer, iap, rewards))
		{
			PopupReward popup = MetroMenuPage.Create<PopupReward>().Setup("txt_popupRewardMultiplePurchaseTitle", "txt_popupRewardMultiplePurchaseMsg", rewards,
				() => AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup));
			popup.AddStatusBar();
			AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
		}
		Done();
	}

	private void Done()
	{
		// Both callers check _onChanged before calling Done. Clearing it before the call means
		// onChanged runs at most once, even if it leads back into Update or the purchase handler.
		Action<SpecialOffer> onChanged = _onChanged;
		_onChanged = null;
		onChanged(_offer);
	}
}
