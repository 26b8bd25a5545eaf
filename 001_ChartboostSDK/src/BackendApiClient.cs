using System;
using System.Collections;
using System.Collections.Generic;
using Valnevex;

/// <summary>
/// Sends the game's requests to its server with the session token. Every answer tells whether the
/// server is reachable (online listeners), its clock (BackendTime) and may carry directives, which
/// run before the answer is handed on. An error status with a handler goes to that handler only.
/// </summary>
public class BackendApiClient : DontDestroyAutoSingleton<BackendApiClient>
{
	public const string SESSION_TOKEN_HEADER = "Session-Token";
	public const string SERVER_TIME_HEADER = "Server-Time";
	public const string DIRECTIVES_HEADER = "Directives";

	private enum Status
	{
		unknown,
		online,
		offline,
	}

	private Status _status = Status.unknown;
	private bool _hasBeenOnline;
	private Action<OnlineStatusChangeEvent> _onlineListeners;
	private readonly Dictionary<int, Action> _errorHandlers = new Dictionary<int, Action>();
	private readonly Dictionary<string, Action<Action>> _directiveListeners = new Dictionary<string, Action<Action>>();

	/// <summary>
	/// The setting GAME_SERVER_URL, else the address the game names.
	/// </summary>
	public static string ServerUrl
	{
		get
		{
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			return (string.IsNullOrEmpty(url) ? "http://" + ValnevexSecretGenerated.serverURL : url).TrimEnd('/');
		}
	}

	#region Listeners

	public void AddOnlineListener(Action<OnlineStatusChangeEvent> listener)
	{
		_onlineListeners += listener;
	}

	public void RemoveOnlineListener(Action<OnlineStatusChangeEvent> listener)
	{
		_onlineListeners -= listener;
	}

	public void SetErrorHandler(int httpStatus, Action handler)
	{
		_errorHandlers[httpStatus] = handler;
	}

	public void RemoveErrorHandler(int httpStatus)
	{
		_errorHandlers.Remove(httpStatus);
	}

	/// <summary>
	/// The listener gets a continuation to call once it has done its work.
	/// </summary>
	public void SetDirectiveListener(string directive, Action<Action> listener)
	{
		_directiveListeners[directive] = listener;
	}
	#endregion

	public bool IsOnline()
	{
		return _status == Status.online;
	}

	/// <summary>
	/// Sends a JSON body to a server path; a successful answer is decoded as a JSON object.
	/// </summary>
	public void Request(string method, string path, string jsonBody, Action<Hashtable> onSuccess, Action<string> onError)
	{
		var headers = new Dictionary<string, string>();
		string token = BackendSessionManager.Instance.Token;
		if (!string.IsNullOrEmpty(token))
		{
			headers[SESSION_TOKEN_HEADER] = token;
		}
		HttpClient.Instance.Send(method, ServerUrl + path, jsonBody, headers, null, response => OnResponse(response, onSuccess, onError));
	}

	private void OnResponse(HttpResponse response, Action<Hashtable> onSuccess, Action<string> onError)
	{
		if (response.StatusCode == 0)
		{
			SetStatus(Status.offline, TimeSpan.Zero);
			if (onError != null) onError(response.Error);
			return;
		}

		string serverTime;
		TimeSpan delta = TimeSpan.Zero;
		if (response.Headers.TryGetValue(SERVER_TIME_HEADER, out serverTime))
		{
			delta = BackendTime.Instance.SetServerTime(long.Parse(serverTime));
		}
		SetStatus(Status.online, delta);

		string directives;
		response.Headers.TryGetValue(DIRECTIVES_HEADER, out directives);
		RunDirectives((directives ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries), 0, () =>
		{
			Action handler;
			if (response.IsSuccess())
			{
				if (onSuccess != null) onSuccess(response.GetStringBody().hashtableFromJson() ?? new Hashtable());
			}
			else if (_errorHandlers.TryGetValue(response.StatusCode, out handler))
			{
				handler();
			}
			else if (onError != null)
			{
				Hashtable error = response.GetStringBody().hashtableFromJson();
				onError("HTTP " + response.StatusCode + (error == null ? string.Empty : ": " + error["Error"]));
			}
		});
	}

	private void RunDirectives(string[] directives, int index, Action done)
	{
		Action<Action> listener;
		if (index >= directives.Length)
		{
			done();
		}
		else if (_directiveListeners.TryGetValue(directives[index].Trim(), out listener))
		{
			listener(() => RunDirectives(directives, index + 1, done));
		}
		else
		{
			RunDirectives(directives, index + 1, done);
		}
	}

	/// <summary>
	/// WasOffline is set only when the server is reached again after it had been reached before.
	/// </summary>
	private void SetStatus(Status status, TimeSpan delta)
	{
		if (_status == status)
		{
			return;
		}
		OnlineStatusChangeEvent e = new OnlineStatusChangeEvent();
		e.IsOnline = status == Status.online;
		e.WasOffline = e.IsOnline && _status == Status.offline && _hasBeenOnline;
		e.BackendTimeDelta = delta;
		_status = status;
		_hasBeenOnline |= e.IsOnline;
		if (_onlineListeners != null)
		{
			_onlineListeners(e);
		}
	}
}
