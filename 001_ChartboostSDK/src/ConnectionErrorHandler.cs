/*
 * Turns backend and sync failures into native alert dialogs. While enabled, it listens for the
 * remote-state sync error event and registers a handler for backend status 499. OnDisable removes
 * both, touching each singleton only when IsCreated reports it exists. Sync errors for mail and
 * game-mode-event operations show a connection alert and force a resync. The first 499 marks the
 * session invalid and shows an alert whose OK button reboots the app. Alert callbacks attach to
 * the shared static NativeAlert.AlertButtonClickedEvent, and each one detaches itself when a
 * button is clicked.
 */
using System;
using UnityEngine;

/// <summary>
/// Manage client displaying error to player.
/// </summary>
public class ConnectionErrorHandler : DontDestroyAutoSingleton<ConnectionErrorHandler>
{
	/// <summary>
	/// Starts true and is only ever set to false, by the first 499 response. Nothing here resets
	/// it, so the invalid-session alert appears at most once per instance.
	/// </summary>
	private bool _isCurrentSessionValid = true;

	protected override void OnEnable()
	{
		GameStateRemoteSyncManager.Instance.OnSyncError += OnSyncError;
		BackendApiClient.Instance.SetErrorHandler(499, OnSessionInvalid);
		base.OnEnable();
	}

	protected override void OnDisable()
	{
		if (GameStateRemoteSyncManager.IsCreated())
		{
			GameStateRemoteSyncManager.Instance.OnSyncError -= OnSyncError;
		}

		// Detaches the static click handlers in case an alert is still open when the component is
		// disabled. Removing a delegate that was never added leaves a C# event unchanged.
		UnregisterAlert(OnAlertButtonClicked);
		UnregisterAlert(OnRebootAlertButtonClicked);

		if (BackendApiClient.IsCreated())
		{
			BackendApiClient.Instance.RemoveErrorHandler(499);
		}
		base.OnDisable();
	}

	#region Network Event Handlers

	private void OnSessionInvalid()
	{
		// Guard so that repeated 499 responses do not stack more alerts or more reboot handlers on
		// the shared event.
		if (_isCurrentSessionValid)
		{
			_isCurrentSessionValid = false;
			ShowAlertOnSessionInvalid();
		}
	}

	public bool IsSessionValid()
	{
		return _isCurrentSessionValid;
	}

	/// <summary>
	/// Static, so callers can report a failure without an instance. It passes null, so the alert
	/// runs no extra callback after the click.
	/// </summary>
	public static void OnConnectionError()
	{
		ShowAlertOnNoInternet(null);
	}

	public static void OnSyncError(string error, string opType, Action onError)
	{
		// Only these four operation types produce an alert, and errors for any other opType are
		// ignored here. The opType text is compared with the enum member names, e.g. "readMail".
		if (opType == SyncOpType.readMail.ToString()
		 || opType == SyncOpType.deleteMail.ToString()
		 || opType == SyncOpType.registerToGameModeEvent.ToString()
		 || opType == SyncOpType.updateGameModeEventScore.ToString())
		{
			ShowAlertOnNoInternet(onError);
			// The alert is shown without waiting for this resync, and null is passed for both
			// callbacks.
			GameStateRemoteSyncManager.Instance.ForceSync(null, null, true);
		}
	}

	public static void ShowAlertOnNoInternet(Action onError)
	{
		// Test whether the internet is reachable.
		bool isConnectedToInternet = Device.IsConnectedToInternet();

		// When the device reports a connection, the backend texts are used; otherwise the
		// no-internet texts are used. These are keys handed to NativeAlert.Show, not display text.
		string titleKey = isConnectedToInternet ? "txt_backendErrorTitle" : "txt_otherNoInternetTitle";
		string messageKey = isConnectedToInternet ? "txt_backendErrorMsg" : "txt_otherNoInternetMsg";

		// The wrapper unregisters itself, so it runs for this alert's click only.
		Action<string> onButtonClicked = null;
		onButtonClicked = delegate(string str)
		{
			UnregisterAlert(onButtonClicked);
			// Runs the shared click handler first, then the caller's onError if one was given.
			OnAlertButtonClicked(str);
			if (onError != null)
			{
				onError();
			}
		};

		RegisterAlert(onButtonClicked);

		NativeAlert.Show(titleKey, messageKey, "txt_ok");
	}

	private void ShowAlertOnSessionInvalid()
	{
		string titleKey = "txt_backendInvalidSessionTitle";
		string messageKey = "txt_backendInvalidSessionMsg";
		// Logs the localized message text as a warning, while the alert itself receives the keys.
		Debug.LogWarning(messageKey.Localize());

		// The button of this alert reboots the app through OnRebootAlertButtonClicked.
		RegisterAlert(OnRebootAlertButtonClicked);

		NativeAlert.Show(titleKey, messageKey, "txt_ok");
	}

	private static void RegisterAlert(Action<string> callback)
	{
		// The event is static and shared by every alert, so all registered callbacks fire on any
		// alert's button click, not only on the alert they were registered for.
		NativeAlert.AlertButtonClickedEvent += callback;
	}

	private static void UnregisterAlert(Action<string> callback)
	{
		NativeAlert.AlertButtonClickedEvent -= callback;
	}

	private static void OnAlertButtonClicked(string button)
	{
		// Detaches itself, so each registration runs once; it does nothing else.
		UnregisterAlert(OnAlertButtonClicked);
	}

	private static void OnRebootAlertButtonClicked(string button)
	{
		// Detaches before rebooting, so the handler does not stay on the static event.
		UnregisterAlert(OnRebootAlertButtonClicked);

		//Reboot app.
		App.Reboot();
	}
	#endregion
}
