using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One special offer runs at a time. A page (or game mode) starts one of the offers placed there
/// that fits the player's level and its scheduling, picked by weight; it ends when its time is up
/// or when it is bought. The state is kept in Preference.
/// </summary>
public static class SpecialOfferHelper
{
	private const string PREFERENCE_NAME = "SpecialOffers";

	public static DateTime Now
	{
		get { return AutoSingleton<BackendTime>.Instance.GetUtcTime(); }
	}

	/// <summary>
	/// The running offer; an expired one is ended here (OnOfferEnded).
	/// </summary>
	public static SpecialOffer GetActiveOffer()
	{
		Hashtable state = LoadState();
		string activeId = state.ExtractString("Active");
		if (string.IsNullOrEmpty(activeId))
		{
			return null;
		}
		SpecialOfferConfig config = Databases.SpecialOfferDB.GetConfigs().Find(c => c.SpecialOfferId == activeId);
		SpecialOffer offer = new SpecialOffer(config, ToTime(state["Start"]));
		if (config.SpecialOfferId == null || offer.IsExpired())
		{
			EndActiveOffer(state);
			if (config.SpecialOfferId != null)
			{
				GameEvents.OnOfferEnded(offer);
			}
			return null;
		}
		return offer;
	}

	public static void TryActivateSpecialOffer(string placement)
	{
		if (GetActiveOffer() != null)
		{
			return;
		}

		Hashtable state = LoadState();
		Hashtable shown = state.ExtractHashtable("Shown", new Hashtable());
		int level = PlayerProfileHelper.GetPlayerLevel(AutoSingleton<GameStateLocalManager>.Instance.State.Profile);
		WeightedList<SpecialOfferConfig> candidates = new WeightedList<SpecialOfferConfig>();
		foreach (SpecialOfferConfig config in Databases.SpecialOfferDB.GetConfigs())
		{
			if (config.Placements.Contains(placement) && level >= config.LevelRequiredMin && level <= config.LevelRequiredMax
				&& (!shown.ContainsKey(config.SpecialOfferId) || IsScheduled(config, ToTime(shown[config.SpecialOfferId]))))
			{
				candidates.Add(config, config.Weight);
			}
		}
		SpecialOfferConfig picked = candidates.Pick();
		if (picked.SpecialOfferId == null)
		{
			return;
		}

		SpecialOffer offer = new SpecialOffer(picked, Now);
		shown[picked.SpecialOfferId] = offer.StartTime.Ticks;
		state["Shown"] = shown;
		state["Active"] = picked.SpecialOfferId;
		state["Start"] = offer.StartTime.Ticks;
		SaveState(state);
		GameEvents.OnOfferActivated(offer);

		if (picked.ShowInterstitial)
		{
			PopupMessage popup = MetroMenuPage.Create<PopupMessage>().Setup(picked.Title, picked.Description);
			AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
		}
	}

	/// <summary>
	/// The running offer's widget if it is placed here, else null. onChanged gets the offer when it
	/// is bought or ends.
	/// </summary>
	public static WidgetSpecialOffer CreateSpecialOfferWidget(string placement, Action<SpecialOffer> onChanged)
	{
		SpecialOffer offer = GetActiveOffer();
		if (offer == null || !offer.Config.Placements.Contains(placement))
		{
			return null;
		}
		return WidgetSpecialOffer.Create(offer, onChanged);
	}

	/// <summary>
	/// Ends the offer after its product was paid; false if it was no longer running.
	/// </summary>
	public static bool OnOfferPurchased(SpecialOffer offer, GameIAP iap, List<Reward> rewards)
	{
		Hashtable state = LoadState();
		if (state.ExtractString("Active") != offer.Config.SpecialOfferId)
		{
			return false;
		}
		EndActiveOffer(state);
		GameEvents.OnSpecialEventPurchased(offer, iap, rewards);
		return true;
	}

	private static bool IsScheduled(SpecialOfferConfig config, DateTime lastShown)
	{
		if (config.ShowOnlyOnce)
		{
			return false;
		}
		switch (config.Scheduling)
		{
			case Scheduling.daily:
				return Now.Date > lastShown.Date;
			case Scheduling.weekly:
				return Now >= lastShown.AddDays(7);
		}
		return true;
	}

	private static void EndActiveOffer(Hashtable state)
	{
		state.Remove("Active");
		state.Remove("Start");
		SaveState(state);
	}

	private static DateTime ToTime(object ticks)
	{
		return new DateTime(Convert.ToInt64(ticks), DateTimeKind.Utc);
	}

	private static Hashtable LoadState()
	{
		return Preference.GetString(PREFERENCE_NAME, "{}").hashtableFromJson() ?? new Hashtable();
	}

	private static void SaveState(Hashtable state)
	{
		Preference.SetString(PREFERENCE_NAME, state.toJson());
		Preference.Save();
	}
}
