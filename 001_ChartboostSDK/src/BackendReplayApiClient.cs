using System;

/// <summary>
/// Stores replays on the server; the replay id is made here, so it is known before the upload ends.
/// </summary>
public static class BackendReplayApiClient
{
	public static string PutReplay(string replayData)
	{
		string id = Guid.NewGuid().ToString("N");
		BackendApiClient.Instance.Request("PUT", "/rest/replays/" + id, replayData, null, null);
		return id;
	}
}
