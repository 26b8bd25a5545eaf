/*
 * Sync manager for the remote game state at its REST path, exposing the data as State and seeding
 * defaults through it. It answers a backend refresh directive by forcing a sync and offers a
 * throttled Refresh.
 */
using System;

public class GameStateRemoteSyncManager : GameSyncManager<GameStateRemoteSyncManager, GameStateRemote>
{
	private DateTime _lastRefreshTime;

	public GameStateRemoteSyncManager() : base("GameStateRemote", "/rest/remotegamestates/me")
	{
		// Set at construction, so Refresh does nothing during the first interval after creation.
		_lastRefreshTime = DateTime.Now;

		BackendApiClient.Instance.SetDirectiveListener("REFRESH_REMOTE_GAME_STATE", OnRefreshDirective);
	}

	public GameStateRemote State
	{
		get
		{
			return Data;
		}
	}

	protected override void FillDefault()
	{
		State.FillDefault();
	}

	private void OnRefreshDirective(Action continuation)
	{
		// The continuation is passed as both callbacks, once directly and once wrapped.
		ForceSync(continuation, delegate {
			continuation();
		});
	}

	public void Refresh()
	{
		// The value is compared with elapsed seconds: with the default 30, a call 20 s after the
		// last refresh returns without syncing.
		int refreshInterval = Databases.KeyValueDB.Get(KeyValues.REMOTE_STATE_REFRESH_MIN_MS, 30);

        if ((DateTime.Now - _lastRefreshTime).TotalSeconds <= refreshInterval) return;

        _lastRefreshTime = DateTime.Now;

        ForceSync();
    }
}
