/*
 * Each On method raises its event only when there are subscribers, since invoking a null event
 * delegate throws; the blocking sync calls use no event and drive ActivityWheel directly.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Static hub for app-level events: reboot, store purchases and blocking sync operations (shown by
/// the activity wheel).
/// </summary>
public static class SystemEvents
{
	public static event Action AppRebootEvent;
	public static event Action<GameIAP, List<Reward>> OnPurchaseSuccessfulEvent;
	public static event Action<string> OnPurchaseFailedEvent;
	public static event Action<string> OnPurchaseCancelledEvent;

	/// <summary>
	/// Subscribers run in the order they were added, on the calling thread.
	/// </summary>
	public static void OnAppReboot()
	{
		if (AppRebootEvent != null)
		{
			AppRebootEvent();
		}
	}

	public static void OnPurchaseSuccessful(GameIAP iap, List<Reward> rewards)
	{
		if (OnPurchaseSuccessfulEvent != null)
		{
			OnPurchaseSuccessfulEvent(iap, rewards);
		}
	}

	public static void OnPurchaseFailed(string error)
	{
		if (OnPurchaseFailedEvent != null)
		{
			OnPurchaseFailedEvent(error);
		}
	}

	public static void OnPurchaseCancelled(string error)
	{
		if (OnPurchaseCancelledEvent != null)
		{
			OnPurchaseCancelledEvent(error);
		}
	}

	/// <summary>
	/// Shows ActivityWheel until OnBlockingSyncOpEnded hides it.
	/// </summary>
	public static void OnBlockingSyncOpStarted()
	{
		ActivityWheel.Show();
	}

	public static void OnBlockingSyncOpEnded()
	{
		ActivityWheel.Hide();
	}
}
