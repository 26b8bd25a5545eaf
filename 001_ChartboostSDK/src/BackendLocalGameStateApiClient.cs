using System;
using System.Collections;

/// <summary>
/// The player's local game state as saved on the server, and other players' profiles.
/// </summary>
public static class BackendLocalGameStateApiClient
{
	private const string PATH = "/rest/localgamestates/me";

	public static void Put(string json)
	{
		BackendApiClient.Instance.Request("PUT", PATH, json, null, null);
	}

	public static void Get(Action<Hashtable> onSuccess, Action<string> onError)
	{
		BackendApiClient.Instance.Request("GET", PATH, null, onSuccess, onError);
	}

	public static void GetProfile(string valnevexId, Action<Hashtable> onSuccess, Action<string> onError)
	{
		BackendApiClient.Instance.Request("GET", "/rest/profiles/" + Uri.EscapeDataString(valnevexId), null, onSuccess, onError);
	}
}
