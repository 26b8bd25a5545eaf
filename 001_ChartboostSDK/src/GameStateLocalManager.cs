/*
 * Owns the local game state. At startup it loads the state from preferences, or starts a fresh one
 * when the stored owner id differs from the current session's id. Every change runs the pre-save
 * listeners inside a nested transaction, then writes JSON to preferences and tries a backend
 * upload. Uploads happen at most once per 30 seconds unless forced on app pause.
 * LoadStateFromBackend downloads the remote copy, adopts the current session id and applies the
 * data on top of the existing state.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameStateLocalManager : DontDestroyAutoSingleton<GameStateLocalManager>
{
	public const string PREFERENCE_NAME = "GameStateLocal";
	/// <summary>
	/// Preference key holding the id of the player the saved state belongs to.
	/// </summary>
	public const string PREFERENCE_VALNEVEX_ID = "LocalGameStateValnevexId";

	public const double DEFAULT_PROFILE_PUT_TIMER = 30;

	private DateTime _lastBackendSyncTimeStamp;
	/// <summary>
	/// Set on every change and cleared only when an upload starts, so a pause knows whether the
	/// backend copy is behind.
	/// </summary>
	private bool _pendingBackendSync;
	/// <summary>
	/// Minimum number of seconds between backend uploads that are not forced.
	/// </summary>
	private double _profilePutTimer;
	private string _localGameStateValnevexId;

	private GameStateLocal _localGameState;

	// Event handler.
	private Action _preSaveListener;
	private bool _isLoadingStateFromBackend = false;
	private bool _hasLoadingStateFromBackendFailed = false;

	public GameStateLocal State
	{
		get
		{
			return _localGameState;
		}
	}

	protected override void OnAwake()
	{
		// MinValue lets the first backend save pass the throttle check at once.
		_lastBackendSyncTimeStamp = DateTime.MinValue;
		_profilePutTimer = DEFAULT_PROFILE_PUT_TIMER;

		// The sentinel default marks installs with no stored owner id; these are treated as
		// belonging to the current session.
		_localGameStateValnevexId = Preference.GetString(PREFERENCE_VALNEVEX_ID, "oldGameState");
		if (_localGameStateValnevexId == "oldGameState")
		{
			_localGameStateValnevexId = BackendSessionManager.Instance.LatestSessionIdentity.GetValnevexId();
		}

		// A stored id that differs from the session's id means the saved state belongs to another
		// player, so it is not loaded. An empty stored id falls through to loading.
		if (!string.IsNullOrEmpty(_localGameStateValnevexId) && _localGameStateValnevexId != BackendSessionManager.Instance.LatestSessionIdentity.GetValnevexId())
        {
			_localGameState = new GameStateLocal();
        }
		else
		{
			_localGameState = LoadGameStateLocalFromPreference();

			// Null means either no saved JSON or a failed load, and both cases start from an
			// empty, unfilled state.
			if (_localGameState == null)
			{
				_localGameState = new GameStateLocal();
			}
		}

		// Attaches the change listener that drives all saving, so it must run before the state is
		// used.
		InitLocalGameState();

		base.OnAwake();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		GameEvents.MailMessageReadEvent += OnMailMessageRead;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		GameEvents.MailMessageReadEvent -= OnMailMessageRead;
	}

    #region Pre-Save Listener Methods

	public void AddPreSaveListener(Action listener)
	{
		_preSaveListener += listener;
	}

	public void RemovePreSaveListener(Action listener)
	{
		_preSaveListener -= listener;
	}
    #endregion
	#region Event Listeners

	private void OnMailMessageRead(string messageId, string context)
	{
		State.Profile.OnMailMessageRead(messageId);
	}
    #endregion

	private void InitLocalGameState()
	{
		if (_localGameState != null)
		{
			_localGameState.Init();
			_localGameState.AddChangeListener(OnGameStateChanged);
		}
		else
		{
			SilentDebug.LogWarning("Initializing null local game state!", null);
		}
	}

	public void FillDefaultIfRequired()
	{
		// Seeds defaults only into an empty state, which also avoids FillDefault's warning.
		if (_localGameState != null && !_localGameState.IsFilled()) _localGameState.FillDefault();
	}

    #region Save local state

	public void ApplyJsonData(object data)
	{
		// Creates and initialises a state when none exists, so the downloaded data has a target.
		if (_localGameState == null)
		{
			_localGameState = new GameStateLocal();
			InitLocalGameState();
		}

		GameStateLocal state = _localGameState;
		_localGameState.ExecuteTxn(delegate
			{
				state.ApplyJsonData(data);
			});
	}

	private void OnGameStateChanged(GameStateLocal gameState, object context)
	{
		// Any change, including one made by the pre-save listeners, marks a backend sync as
		// pending.
		_pendingBackendSync = true;

		// Changes made by the pre-save listeners come back here with the "preSave" context and
		// return early. This stops the listeners from running recursively; the outer call then
		// saves their result.
		if ((context as string) == "preSave")
			return;

		if (_preSaveListener != null)
		{
			State.ExecuteTxn(

				delegate {
					_preSaveListener();;
				},
				"preSave"
			);
		}

		// Serialises once and reuses the string for both the local save and the backend save.
		string json = State.ToJsonHashtableData().toJson();
		SaveToPreferences(json);
		SaveToBackend(json, false);
	}

	private void SaveToPreferences(string json)
    {
		Preference.SetString(GetPreferenceKey(), json);
		Preference.Save();
	}

	private void SaveToBackend(string json, bool forceSave)
	{
		if (!string.IsNullOrEmpty(GetValnevexId()) && BackendSessionManager.IsCreated() && BackendSessionManager.Instance.IsSessionValid())
		{
			string sessionToken = BackendSessionManager.Instance.Token;

			// The session token must contain the owner id of the local state. Otherwise the upload
			// is skipped with a warning, so one player's state is not written over another's.
			if (!sessionToken.Contains(_localGameStateValnevexId))
			{
				SilentDebug.LogWarning("SaveToBackend() : You're probably trying to overwrite the wrong player profile!! local rid: " + _localGameStateValnevexId, null);
			}
			else
			{
				// With a 30 second timer, a change 10 s after the last upload is saved only
				// locally. Pending then stays true until a change after 30 s or a pause forces the
				// upload.
				if (((DateTime.Now - _lastBackendSyncTimeStamp).TotalSeconds > _profilePutTimer)
					|| forceSave)
				{
					_lastBackendSyncTimeStamp = DateTime.Now;
					_pendingBackendSync = false;
					// A null json, as passed on pause, means the current state is serialised now.
					BackendLocalGameStateApiClient.Put(json ?? this.State.ToJsonHashtableData().toJson());
				}
			}
		}
	}
	#endregion

	public bool IsLoadingStateFromBackend()
	{
		return _isLoadingStateFromBackend;
	}

	public bool HasLoadingStateFromBackendFailed()
	{
		return _hasLoadingStateFromBackendFailed;
	}

	public void LoadStateFromBackend()
	{
		// Calls made while a download is in flight are ignored, so at most one request runs.
		if (!IsLoadingStateFromBackend())
		{
			_hasLoadingStateFromBackendFailed = false;
			_isLoadingStateFromBackend = true;
			BackendLocalGameStateApiClient.Get(OnLocalGameStateDownloaded, OnLocalGameStateDownloadError);
		}
	}

	private void OnLocalGameStateDownloaded(Hashtable gameState)
	{
		// Adopts the session's id before applying, so later uploads pass the token check.
		UpdateCurrentIdentity(BackendSessionManager.Instance.LatestSessionIdentity.GetValnevexId());
		ApplyJsonData(gameState);
		_isLoadingStateFromBackend = false;
		_hasLoadingStateFromBackendFailed = false;
	}

	private void OnLocalGameStateDownloadError(string error)
	{
		// Only flags the failure; the local state is left as it was.
		_hasLoadingStateFromBackendFailed = true;
		_isLoadingStateFromBackend = false;
	}

	#region Identity

	public void UpdateCurrentIdentity(string id)
	{
		_localGameStateValnevexId = id;
		Preference.SetString(PREFERENCE_VALNEVEX_ID, _localGameStateValnevexId);
		Preference.Save();
	}

	public bool IsCurrentIdentity(string valnevexId)
	{
		return _localGameStateValnevexId == valnevexId;
	}
    #endregion


	private string GetPreferenceKey()
	{
		return PREFERENCE_NAME;
	}

	/// <summary>
	/// Static and independent of the manager: it reads the fixed preference key directly. It
	/// returns null both when nothing is saved and when parsing or applying throws, after logging
	/// the message.
	/// </summary>
	public static GameStateLocal LoadGameStateLocalFromPreference()
	{
		try
		{
			string json = Preference.GetString(GameStateLocalManager.PREFERENCE_NAME, null);
			if (json != null)
			{
				GameStateLocal gameState = new GameStateLocal();
				gameState.Init();
                gameState.ExecuteTxn(
                    delegate
                    {
                        gameState.ApplyJsonData(json.hashtableFromJson());
                    }

                );
				return gameState;
			}
			return null;
		}
		catch (Exception e)
		{
			SilentDebug.LogWarning(e.Message, null);

			return null;
		}
	}
    #region App pause/resume handling
	public void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			if (_preSaveListener != null)
			{
				// Runs under the "onPause" context, which OnGameStateChanged does not return early
				// on. Any change the listeners make therefore also goes through the normal save
				// path.
				State.ExecuteTxn(
					delegate {
						_preSaveListener();
					},
					"onPause"
				);
			}

			if (_pendingBackendSync)
			{
				// Forced, so it skips the 30 second throttle but still needs a valid session and a
				// matching token.
				SaveToBackend(null, true);
			}
		}
	}

    #endregion

    public string GetValnevexId()
    {
		// Reads the id from the live session, not the stored owner id. SaveToBackend only checks
		// that this id is non-empty.
		return BackendSessionManager.Instance.LatestSessionIdentity.GetValnevexId();
    }
}
