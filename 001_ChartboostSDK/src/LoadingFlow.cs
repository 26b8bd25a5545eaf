/*
 * Drives the app's start-up as a state machine. StartFlow copies a list of FlowState values, and
 * the Run coroutine calls Execute for the current state until it reports ok, then moves to the
 * next state. Execute gets enter as true only on a state's first call. States that start
 * asynchronous work (the version check, the backend session, the sync) start it once and then poll
 * fields that their callbacks set. The backend states share the status fields below, which
 * StartSession resets. A rebootApp result hides the mask and ends the flow at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs a list of FlowStates one after the other. A state is polled each frame until it is done;
/// a connectivity error shows the connection alert, then the state runs again.
/// </summary>
public class LoadingFlow : DontDestroyAutoSingleton<LoadingFlow>
{
    /// <summary>
    /// Only used to prefix the warning logged when a state reports a connectivity error.
    /// </summary>
    private string _name;
    /// <summary>
    /// Mirrors whether ActivityWheel is shown, so SetMask calls Show or Hide only when the wanted
    /// state differs.
    /// </summary>
    private bool _maskShown;
    /// <summary>
    /// Version check result, written by the CheckVersion callbacks and returned on every poll.
    /// </summary>
    private FlowStateResult _result;
    /// <summary>
    /// Set to true by the connection alert's callback; cleared each time the connectionError state
    /// is entered.
    /// </summary>
    private bool _retry;

    /// <summary>
    /// Selects BackendInit's branch. It is unknown until StartSession's callback answers, and the
    /// branch methods move it to ok or profileConflict to switch branch on the next frame.
    /// </summary>
    private StartSessionStatus _sessionStatus;
    private MultipleIdentitiesStatus _identitiesStatus;
    private TransferLinksStatus _transferLinksStatus;
    /// <summary>
    /// Identities returned with the session; SolveMultipleIdentities clears it after pushing the
    /// popup.
    /// </summary>
    private List<Identity> _identities;
    /// <summary>
    /// Together with _syncRequested, makes LoadStateFromBackend and SyncRemoteState issue their
    /// request once per session; StartSession clears both.
    /// </summary>
    private bool _stateRequested;
    private bool _syncRequested;
    /// <summary>
    /// Stays waiting until one of ForceSync's callbacks sets ok or connectivityError.
    /// </summary>
    private FlowStateResult _syncResult;

    public void StartFlow(List<FlowState> flow, bool showLoadingMask, string name)
    {
        // Stops any flow still running, so two flows never step at the same time; _maskShown keeps
        // its value, so SetMask only toggles the wheel when needed.
        StopAllCoroutines();
        SetMask(showLoadingMask);
        _name = name;
        // Copies the list, so later changes by the caller don't affect the running flow.
        StartCoroutine(Run(new List<FlowState>(flow)));
    }

    private IEnumerator Run(List<FlowState> flow)
    {
        int index = 0;
        // failed only matters after a connectivity error, which overwrites it before
        // connectionError can use it.
        FlowState state = flow[0];
        FlowState failed = state;
        bool enter = true;
        while (index < flow.Count)
        {
            // Only a waiting result yields, so consecutive states that report ok all run within
            // the same frame; e.g. start, replayInit and socialInit can finish in one frame.
            FlowStateResult result = Execute(state, enter);
            enter = false;
            switch (result)
            {
                case FlowStateResult.waiting:
                    yield return null;
                    break;
                case FlowStateResult.ok:
                    enter = true;
                    // Leaving connectionError returns to the failed state without advancing index,
                    // and enter is true, so that state restarts its work from scratch.
                    if (state == FlowState.connectionError)
                    {
                        state = failed;
                    }
                    else if (++index < flow.Count)
                    {
                        // When ++index reaches flow.Count the state is left unchanged and the
                        // while loop ends; e.g. with three states, the third ok makes index 3 and
                        // Run finishes.
                        state = flow[index];
                    }
                    break;
                case FlowStateResult.rebootApp:
                    // Hides the mask here because yield break skips the SetMask(false) after the
                    // loop.
                    SetMask(false);
                    App.Reboot();
                    yield break;
                case FlowStateResult.connectivityError:
                    Debug.LogWarning(_name + ": " + state + " failed");
                    // Remembers which state to rerun once the alert's retry is taken.
                    failed = state;
                    state = FlowState.connectionError;
                    enter = true;
                    break;
            }
        }
        // Reached only after the last state has reported ok.
        SetMask(false);
    }

    private void SetMask(bool show)
    {
        if (show != _maskShown)
        {
            _maskShown = show;
            if (show)
            {
                ActivityWheel.Show();
            }
            else
            {
                ActivityWheel.Hide();
            }
        }
    }

    private FlowStateResult Execute(FlowState state, bool enter)
    {
        switch (state)
        {
            case FlowState.start:
                // These states only need their singletons created; Ok just takes the instances,
                // and reading Instance creates them.
                return Ok(App.Instance);
            case FlowState.replayInit:
                return Ok(AutoSingleton<ReplayManager>.Instance);
            case FlowState.socialInit:
                return Ok(AutoSingleton<SocialManager>.Instance);
            case FlowState.loadDatabase:
                // Initializes the database, then creates the ConnectionErrorHandler that the
                // connectionError state's alert goes through.
                AutoSingleton<DatabaseManager>.Instance.Initialize();
                return Ok(ConnectionErrorHandler.Instance);
            case FlowState.loadDatabaseAndReboot:
                AutoSingleton<DatabaseManager>.Instance.Initialize();
                // Returns rebootApp at once, so Run hides the mask and reboots in this same frame.
                return FlowStateResult.rebootApp;
            case FlowState.facebookInit:
                // FB.Init is called only on entry; later frames just poll IsInitialized.
                if (enter)
                {
                    FB.Init(null);
                }
                return FB.IsInitialized ? FlowStateResult.ok : FlowStateResult.waiting;
            case FlowState.loadLocalGameState:
                AutoSingleton<GameStateLocalManager>.Instance.FillDefaultIfRequired();
                return FlowStateResult.ok;
            case FlowState.checkVersion:
                return CheckVersion(enter);
            case FlowState.backendInit:
                return BackendInit(enter);
            case FlowState.iapInit:
                return Ok(AutoSingleton<IAPManager>.Instance);
            case FlowState.gameInit:
                return Ok(AutoSingleton<TutorialManager>.Instance, AutoSingleton<MissionsManager>.Instance, AutoSingleton<PRTAnalyticsLogging>.Instance);
            case FlowState.loadMenu:
                // Chains the controls tutorial, then the game tutorial, and loads the menu from
                // the last callback. The state returns ok right away, without waiting for the
                // tutorials or the load.
                AutoSingleton<TutorialManager>.Instance.MaybeShowTutorial(TutorialType.controls, c => AutoSingleton<TutorialManager>.Instance.MaybeShowTutorial(TutorialType.game, delegate
                {
                    AutoSingleton<LoadingManager>.Instance.Load(new LoadConfigMenu(null));
                }, false), false);
                return FlowStateResult.ok;
            case FlowState.connectionError:
                if (enter)
                {
                    // Cleared before showing the alert, so a retry tapped on an earlier alert does
                    // not count.
                    _retry = false;
                    ConnectionErrorHandler.ShowAlertOnNoInternet(() => _retry = true);
                }
                return _retry ? FlowStateResult.ok : FlowStateResult.waiting;
            default:
                return FlowStateResult.ok;
        }
    }

    /// <summary>
    /// The singletons a state creates are passed here: getting their Instance creates them.
    /// </summary>
    private static FlowStateResult Ok(params MonoBehaviour[] created)
    {
        return FlowStateResult.ok;
    }

    #region Version

    private FlowStateResult CheckVersion(bool enter)
    {
        if (enter)
        {
            // Reset on entry, so a rerun after a connectivity error starts from waiting and not
            // from the previous error.
            _result = FlowStateResult.waiting;
            // The callbacks may run on later frames; until one of them writes _result, each poll
            // returns waiting.
            BackendVersionApiClient.CheckVersion(GameVersion.FULL_VERSION, status =>
            {
                if (status == VersionStatusEnum.UPDATE_REQUIRED)
                {
                    // Blocks the flow: the player has to update the game.
                    NativeAlert.Show("txt_updateRequiredTitle", "txt_updateRequiredMsg", "txt_ok");
                }
                else
                {
                    _result = FlowStateResult.ok;
                }
            }, error => _result = FlowStateResult.connectivityError);
        }
        return _result;
    }

    #endregion

    #region Backend

    private FlowStateResult BackendInit(bool enter)
    {
        if (enter)
        {
            // On entry all backend status is reset and a new session is requested; later frames
            // only read _sessionStatus.
            StartSession();
        }

        // Each branch returns waiting while it works and may change _sessionStatus, so BackendInit
        // moves between branches frame by frame. A typical path: multipleIdentity, then the player
        // picks another account (profileConflict), then that state loads (ok), then the sync
        // reports ok and the state ends.
        switch (_sessionStatus)
        {
            case StartSessionStatus.unknown:
                return FlowStateResult.waiting;
            case StartSessionStatus.multipleIdentity:
                return SolveMultipleIdentities();
            case StartSessionStatus.profileConflict:
                return LoadStateFromBackend();
            case StartSessionStatus.ok:
                return SyncRemoteState();
            default:
                // error, like any other value, asks for the connection alert; after the retry
                // backendInit is entered again and starts a new session.
                return FlowStateResult.connectivityError;
        }
    }

    private void StartSession()
    {
        // Resetting every flag here makes each new session, whether on entry or after deleting an
        // identity, go through the identity, load and sync steps again.
        _sessionStatus = StartSessionStatus.unknown;
        _identitiesStatus = MultipleIdentitiesStatus.unknown;
        _transferLinksStatus = TransferLinksStatus.unknown;
        _stateRequested = false;
        _syncRequested = false;
        _syncResult = FlowStateResult.waiting;

        AutoSingleton<BackendSessionManager>.Instance.StartSession((status, identities) =>
        {
            _identities = identities;
            // With several identities the player must choose one; otherwise the local state's
            // owner is compared with the session's account right away.
            if (status == StartSessionStatusEnum.MULTIPLE_IDENTITIES)
            {
                _sessionStatus = StartSessionStatus.multipleIdentity;
            }
            else
            {
                _sessionStatus = IsLocalStateOfAnotherAccount() ? StartSessionStatus.profileConflict : StartSessionStatus.ok;
            }
        }, error => _sessionStatus = StartSessionStatus.error);
    }

    /// <summary>
    /// A local state that has no owner yet is adopted by a session's account that has no saved state on the server
    /// (no profile); otherwise it is replaced by that account's state from the backend.
    /// </summary>
    private bool IsLocalStateOfAnotherAccount()
    {
        GameStateLocalManager glm = AutoSingleton<GameStateLocalManager>.Instance;
        Identity identity = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity;
        string id = identity.GetValnevexId();
        if (glm.IsCurrentIdentity(id))
        {
            return false;
        }
        if (glm.IsCurrentIdentity(string.Empty) && identity.Profile == null)
        {
            // Records the account as the local state's owner, so the next session finds this
            // identity already current.
            glm.UpdateCurrentIdentity(id);
            return false;
        }
        return true;
    }

    private FlowStateResult SolveMultipleIdentities()
    {
        switch (_identitiesStatus)
        {
            case MultipleIdentitiesStatus.unknown:
                // _identities is nulled after showing, so the popup is pushed only once while the
                // choice is pending; later frames just wait.
                if (_identities != null)
                {
                    ShowMultipleIdentities(_identities);
                    _identities = null;
                }
                return FlowStateResult.waiting;
            case MultipleIdentitiesStatus.delete:
                // Once the links are deleted, a new session starts. That session resets
                // _identitiesStatus, _transferLinksStatus and _sessionStatus to unknown, so this
                // branch is not reached again until the new answer comes.
                if (_transferLinksStatus == TransferLinksStatus.done)
                {
                    StartSession();
                }
                // A transfer-links failure reports a connectivity error; otherwise the flow waits,
                // including on the frame that restarted the session.
                return _transferLinksStatus == TransferLinksStatus.error ? FlowStateResult.connectivityError : FlowStateResult.waiting;
            case MultipleIdentitiesStatus.selectedCurrent:
                // The local state already belongs to the chosen identity, so the next frame goes
                // straight to the sync.
                _sessionStatus = StartSessionStatus.ok;
                return FlowStateResult.waiting;
            case MultipleIdentitiesStatus.selectedDifferent:
                // The chosen identity does not own the local state, so the next frame loads that
                // identity's state from the backend.
                _sessionStatus = StartSessionStatus.profileConflict;
                return FlowStateResult.waiting;
            default:
                return FlowStateResult.connectivityError;
        }
    }

    private void ShowMultipleIdentities(List<Identity> identities)
    {
        string currentId = AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetValnevexId();
        // The popup reports back through OnIdentitySelected or OnIdentityDelete; currentId is the
        // id of the latest session identity.
        MetroPopupMultipleIdentities popup = MetroMenuPage.Create<MetroPopupMultipleIdentities>().Setup(identities, OnIdentitySelected, OnIdentityDelete, currentId);
        AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
    }

    private void OnIdentitySelected(Identity identity)
    {
        AutoSingleton<BackendSessionManager>.Instance.SelectIdentity(identity, () =>
        {
            // Checked only after the backend has switched to the chosen identity, against the
            // local state's owner at that time.
            _identitiesStatus = AutoSingleton<GameStateLocalManager>.Instance.IsCurrentIdentity(identity.GetValnevexId())
                ? MultipleIdentitiesStatus.selectedCurrent
                : MultipleIdentitiesStatus.selectedDifferent;
        }, error => _identitiesStatus = MultipleIdentitiesStatus.error);
    }

    private void OnIdentityDelete(Identity identity)
    {
        // Setting delete first makes SolveMultipleIdentities poll _transferLinksStatus while the
        // deletion runs.
        _identitiesStatus = MultipleIdentitiesStatus.delete;
        // The static events are subscribed before the request is made; OnTransferLinksEnded
        // unsubscribes both handlers, whichever event fires.
        BackendTransferLinksManager.TransferLinksCompletedEvent += OnTransferLinksCompleted;
        BackendTransferLinksManager.TransferLinksErrorEvent += OnTransferLinksError;
        AutoSingleton<BackendTransferLinksManager>.Instance.DeleteLinks(identity.GetValnevexId());
    }

    private void OnTransferLinksCompleted()
    {
        OnTransferLinksEnded(TransferLinksStatus.done);
    }

    private void OnTransferLinksError(string error)
    {
        OnTransferLinksEnded(TransferLinksStatus.error);
    }

    private void OnTransferLinksEnded(TransferLinksStatus status)
    {
        BackendTransferLinksManager.TransferLinksCompletedEvent -= OnTransferLinksCompleted;
        BackendTransferLinksManager.TransferLinksErrorEvent -= OnTransferLinksError;
        _transferLinksStatus = status;
    }

    private FlowStateResult LoadStateFromBackend()
    {
        GameStateLocalManager glm = AutoSingleton<GameStateLocalManager>.Instance;
        // Requests the load once per session; later frames only poll the manager's loading and
        // failure flags.
        if (!_stateRequested)
        {
            _stateRequested = true;
            glm.LoadStateFromBackend();
        }
        if (glm.IsLoadingStateFromBackend())
        {
            return FlowStateResult.waiting;
        }
        if (glm.HasLoadingStateFromBackendFailed())
        {
            return FlowStateResult.connectivityError;
        }
        // The state is loaded: the next frame switches to the sync branch, so this frame still
        // waits.
        _sessionStatus = StartSessionStatus.ok;
        return FlowStateResult.waiting;
    }

    private FlowStateResult SyncRemoteState()
    {
        if (!_syncRequested)
        {
            _syncRequested = true;
            AutoSingleton<GameStateRemoteSyncManager>.Instance.ForceSync(
                () => _syncResult = FlowStateResult.ok,
                () => _syncResult = FlowStateResult.connectivityError);
        }
        // Returns waiting until ForceSync calls back; an ok here is what ends the backendInit
        // state.
        return _syncResult;
    }

    #endregion
}
