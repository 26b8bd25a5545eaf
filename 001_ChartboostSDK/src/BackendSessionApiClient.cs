/*
 * Sends the session calls to the server through BackendApiClient. Session start and identity
 * choice share one path: it turns the answer into a SessionStart, hands it to the caller first and
 * then to every registered session start listener. Ending a session sends a delete and ignores the
 * answer.
 */
using System;
using System.Collections;

/// <summary>
/// The server's session calls: session start, identity choice and session end.
/// Session start listeners hear every started session.
/// </summary>
public static class BackendSessionApiClient
{
	private static Action<SessionStart> _sessionStartListeners;

	public static void AddSessionStartListener(Action<SessionStart> listener)
	{
		_sessionStartListeners += listener;
	}

	public static void RemoveSessionStartListener(Action<SessionStart> listener)
	{
		_sessionStartListeners -= listener;
	}

	public static void StartSession(Hashtable request, Action<SessionStart> onStarted, Action<string> onError)
	{
		Send("POST", "/rest/sessions", request, onStarted, onError);
	}

	public static void SelectIdentity(string valnevexId, Action<SessionStart> onStarted, Action<string> onError)
	{
		Hashtable request = new Hashtable();
		request["ValnevexId"] = valnevexId;
		Send("PUT", "/rest/sessions/me/identity", request, onStarted, onError);
	}

	public static void EndSession()
	{
		BackendApiClient.Instance.Request("DELETE", "/rest/sessions/me", null, null, null);
	}

	private static void Send(string method, string path, Hashtable request, Action<SessionStart> onStarted, Action<string> onError)
	{
		// onStarted is called without a null check, so callers must pass one; a failed call goes
		// only to onError, and listeners hear nothing.
		BackendApiClient.Instance.Request(method, path, request.toJson(), data =>
		{
			SessionStart sessionStart = new SessionStart(data);
			onStarted(sessionStart);
			if (_sessionStartListeners != null)
			{
				_sessionStartListeners(sessionStart);
			}
		}, onError);
	}
}
