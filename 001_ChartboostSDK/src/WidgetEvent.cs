/*
 * Builds one row of the events list for a GameModeEvent. Create adds the component to a new
 * GameObject, and Setup reads the mode's config and any pending reward once, then lays out the
 * button, icon, labels and timer. Because the pending reward is read only at build time, the tap
 * action is fixed when the row is made: the claim path if a reward was waiting then, the details
 * page otherwise. The inner timer's expiration is passed on through this row's own
 * OnEventExpiration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of the events list: the mode's icon, title, subtitle and timer. A tap opens the event's
/// details, or, when a reward of the finished event waits, claims it: the server gives it up, then
/// it is redeemed and shown in PopupEventReward.
/// </summary>
public class WidgetEvent : MetroWidget
{
	public event Action OnEventExpiration;

	public static WidgetEvent Create(GameModeEvent gme)
	{
		GameObject go = new GameObject(typeof(WidgetEvent).ToString());
		return go.AddComponent<WidgetEvent>().Setup(gme);
	}

	private WidgetEvent Setup(GameModeEvent gme)
	{
		GameModeConfig gmc = Databases.GameModeDB.GetConfig(gme.ModeID);
		// Read once here; a reward that turns up after the row is built does not switch this row
		// to the claim path.
		FinishedGameModeEventReward pending = AutoSingleton<GameStateRemoteSyncManager>.Instance.State.FinishedGameModeEvents.GetPendingReward(gme.EventID);

		MetroButton button = MetroButton.Create(MetroStyle.Transparent);
		button.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9HeaderWhite));
		button.SetPadding(0.05f);
		Add(button);
		MetroLayout layout = MetroLayout.Create(Direction.horizontal);
		button.Add(layout);

		MetroPng icon = MetroPng.CreateFromUrl(gmc.Visuals.IconURL, GameModeVisuals.ICON_CACHE_TTL_IN_SECONDS, MenuSpriteID.ICONUNKNOWN);
		icon.SetPadding(0.1f);
		icon.SetStretched(MetroStretch.fullRatio);
		icon.SetMass(2f);
		layout.Add(icon);

		MetroLayout labels = MetroLayout.Create(Direction.vertical);
		labels.SetMass(6f);
		layout.Add(labels);
		labels.Add(MetroLabel.Create(gmc.Visuals.Title).SetAlignment(MetroAlign.Left));
		labels.Add(MetroLabel.Create(gmc.Visuals.SubTitle, MenuSkin.FontSmall).SetAlignment(MetroAlign.Left));
		WidgetTimerEvent timer = WidgetTimerEvent.Create(gme, MenuSkin.FontSmall, MetroAlign.Left);
		// Relays the timer's expiration to whoever listens on this row; with no subscriber the
		// null check makes it a no-op.
		timer.OnEventExpiration += () =>
		{
			if (OnEventExpiration != null)
			{
				OnEventExpiration();
			}
		};
		labels.Add(timer);

		if (pending != null)
		{
			layout.Add(MetroLabel.Create("txt_popupRewardClaim").SetMass(2f));
			button.OnButtonClicked += () =>
			{
				// The button is disabled before the claim starts, so a second tap cannot send
				// another consume request while the first is still running.
				button.enabled = false;
				ClaimReward(gme, gmc, pending);
			};
		}
		else
		{
			button.OnButtonClicked += () => MenuContainer.Instance.AddContent(MenuEventInfo.Create(gme, gmc), WidgetTabsBar.Tabs.none, true);
		}
		return this;
	}

	private static void ClaimReward(GameModeEvent gme, GameModeConfig gmc, FinishedGameModeEventReward pending)
	{
		// The rewards and message are taken from the pending entry before the server call, so the
		// callback uses them as they were. When parsing gives null, nothing is redeemed, but the
		// popup is still shown with null rewards.
		List<Reward> rewards = Reward.ParseReward(pending.Reward);
		string message = pending.Message;
		// Redeeming, the reward events and the popup all run inside the callback passed to
		// ConsumePendingEventReward, not at the time of the tap.
		GameStateSyncOpExecutor.ConsumePendingEventReward(gme, () =>
		{
			if (rewards != null)
			{
				RewardHelper.Redeem(rewards, AutoSingleton<GameStateLocalManager>.Instance.State.Profile);
				rewards.ForEach(reward => GameEvents.OnGameModeEventReward(reward, gme));
			}
			PopupEventReward popup = MetroMenuPage.Create<PopupEventReward>().Setup(gme, gmc, rewards, message,
				() => AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup));
			AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
		});
	}
}
