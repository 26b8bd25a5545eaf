/*
 * Keeps one persistent app object that reruns the startup loading flow: after the app resumes from
 * a pause, and after connectivity returns from offline. While enabled it listens to the backend
 * client's online-status events. On resume it first ends the backend session, then starts the flow
 * with a loading mask. On reconnect it starts the flow without one. The flow is skipped when the
 * connection error handler reports the session invalid, and Reboot raises the reboot event before
 * loading the Boot scene.
 */
using System.Collections.Generic;
using UnityEngine;

public class App : DontDestroyAutoSingleton<App>
{
    protected override void OnAwake()
    {
        base.OnAwake();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        BackendApiClient.Instance.AddOnlineListener( OnlineStatusChanged );
    }

    protected override void OnDisable()
    {
        // Unsubscribe only when the client exists, so disabling does not need an Instance that was
        // never created.
        if ( BackendApiClient.IsCreated() )
        {
            BackendApiClient.Instance.RemoveOnlineListener( OnlineStatusChanged );
        }

        base.OnDisable();
    }

    private void OnApplicationPause( bool pause )
    {
        if ( !pause )
        {
            // on resume, end session and start loading flow
            BackendSessionManager.Instance.EndSession();

            StartLoadingFlow( true );
        }
    }

    private void OnlineStatusChanged( OnlineStatusChangeEvent onlineStatusEvent )
    {
        // Only a transition from offline to online restarts the flow; repeated online events are
        // ignored.
        if( onlineStatusEvent.IsOnline && onlineStatusEvent.WasOffline )
        {
            StartLoadingFlow( false );
        }
    }

    private void StartLoadingFlow( bool showLoadingMask )
    {
        if( ConnectionErrorHandler.Instance.IsSessionValid() )
        {
            // The steps run in this order: reload the database and reboot, check the version, then
            // init the backend.
            List<FlowState> flow = new List<FlowState>()
            {
                FlowState.loadDatabaseAndReboot,
                FlowState.checkVersion,
                FlowState.backendInit,
            };

            LoadingFlow.Instance.StartFlow( flow, showLoadingMask, "AppResume" );
        }
    }

    public static void Reboot()
    {
        SystemEvents.OnAppReboot();

        Application.LoadLevel( "Boot" );
    }
}
