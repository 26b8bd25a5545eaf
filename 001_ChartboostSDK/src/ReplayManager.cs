using System.Text;
using System.Security.Cryptography;
using Valnevex;

/// <summary>
/// Manages storage, retrieval and caching of replay data.
/// </summary>
public class ReplayManager : DontDestroyAutoSingleton<ReplayManager> {

    /// <summary>
    /// Two days: 2*24*60*60 = 172800 seconds, used for both the content cache and the HTTP cache.
    /// </summary>
    private const long CACHE_TTL_IN_SECONDS = 2 * 24 * 60 * 60;

    /// <summary>
    /// The listener is attached only while enabled, so replay URLs announced while disabled are not
    /// pre-cached.
    /// </summary>
    protected override void OnEnable () {
        GameRunInfo.AddGlobalReplayUrlListener(OnReplayUrl);
        base.OnEnable ();
    }

    protected override void OnDisable () {
        GameRunInfo.RemoveGlobalReplayUrlListener(OnReplayUrl);
        base.OnDisable ();
    }

    /// <summary>
    /// Gets a replay from the cache. The cache must be populated with OnReplayUrl beforehand.
    /// </summary>
    /// <param name="replayInfo">Replay info.</param>
    public Replay GetReplay(ReplayInfo replayInfo) {
        if ( replayInfo == null ) {
            return null;
        }
        //
        // case a) replay stored by backend -> load from content cache:
        //
        if ( !string.IsNullOrEmpty(replayInfo.Id) ) {
            CachedContent content = ContentCache.GetUnsafe(GetCacheKey(replayInfo.Id));
            if ( content != null ) {
                // StoreReplay writes the JSON as UTF-8 bytes, so it must be decoded the same way.
                string jsonString = new UTF8Encoding().GetString(content.Data);
                return Replay.FromJsonData(jsonString);
            }
        }

        //
        // b) replay only available as URL -> load from http cache:
        //
        if ( !string.IsNullOrEmpty(replayInfo.URL) ) {
            HttpResponse response = HttpClient.Instance.GetCached(replayInfo.URL);
            if ( response != null ) {
                return Replay.FromJsonData(response.GetStringBody());
            }
        }

        //
        // c) Still not found on HTTP cache. Caller must fetch the URL.
        //
        return null;
    }

    /// <summary>
    /// Store the given replay data in the content cache and return the $id
    /// of the replay inside the backend service.
    /// </summary>
    /// <returns>The replay.</returns>
    /// <param name="replayData">Replay data.</param>
    public string StoreReplay(string replayData) {
        // The cache key is derived from the id the backend returns, so the local copy can only be
        // written after the upload call returns.
        string id = BackendReplayApiClient.PutReplay(replayData);
        ContentCache.Put(GetCacheKey(id), 
                         new UTF8Encoding().GetBytes(replayData), 
                         null, 
                         CACHE_TTL_IN_SECONDS, 
                         false);
        return id;
    }

    /// <summary>
    /// Pre-fetches announced replays so that a later GetReplay can answer from a cache without a
    /// request.
    /// </summary>
    private void OnReplayUrl(ReplayInfo replay) {

        // Don't add anything to the cache, if we already have a cache hit ...

        if ( !string.IsNullOrEmpty(replay.Id) &&
             ContentCache.GetMetadata(GetCacheKey(replay.Id)) != null) {
            return;
        }
        // Schedule a caching request, if replay isn't cached yet:
        
        if ( !string.IsNullOrEmpty(replay.URL) ) {
            if ( !HttpClient.Instance.HasCached(replay.URL) ) {
                HttpClient.Instance.Get(
                    replay.URL, 
                    null,
                    null,
                    HttpRetryOptions.DEFAULT_RETRY,
                    new HttpCachingOptions(CACHE_TTL_IN_SECONDS));
            }
        }
    }

    /// <summary>
    /// Example: id "abc" gives "replay_abc". StoreReplay, GetReplay and OnReplayUrl must all build
    /// keys this way to find each other's entries.
    /// </summary>
    public string GetCacheKey(string replayId) {
        return "replay_" + replayId;
    }
}
