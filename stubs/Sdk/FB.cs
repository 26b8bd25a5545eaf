// Stand-in for the Facebook SDK: init succeeds, a login succeeds as the configured user
// (FACEBOOK_USER_ID / FACEBOOK_USER_NAME, or the defaults below) whose friends are the user ids in
// FACEBOOK_FRIEND_IDS (comma-separated; none when unset); app events and app requests are recorded, and a
// request answers with the ids it was sent to.
using System;
using System.Collections.Generic;

public static class FB
{
	public static string UserId = Environment.GetEnvironmentVariable("FACEBOOK_USER_ID") ?? "100000000000001";
	public static string UserName = Environment.GetEnvironmentVariable("FACEBOOK_USER_NAME") ?? "Facebook Player";
	public static string[] FriendIds = (Environment.GetEnvironmentVariable("FACEBOOK_FRIEND_IDS") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries);
	public static readonly List<FacebookEventData> LoggedEvents = new List<FacebookEventData>();
	public static readonly List<Tuple<string, List<string>, string>> AppRequests = new List<Tuple<string, List<string>, string>>();

	public static bool IsInitialized { get; private set; }
	public static bool IsLoggedIn { get; private set; }

	public static void Init(Action onInitComplete)
	{
		IsInitialized = true;
		if (onInitComplete != null)
		{
			onInitComplete();
		}
	}

	public static void Login(Action<bool> onResult)
	{
		IsLoggedIn = true;
		if (onResult != null)
		{
			onResult(true);
		}
	}

	public static void Logout()
	{
		IsLoggedIn = false;
	}

	public static void LogAppEvent(FacebookEventData data)
	{
		LoggedEvents.Add(data);
	}

	/// <summary>
	/// Records the request (message, recipients, data) and answers with the recipients' ids.
	/// </summary>
	public static void AppRequest(string message, List<string> to, string data, Action<List<string>> onSent)
	{
		AppRequests.Add(Tuple.Create(message, new List<string>(to), data));
		if (onSent != null)
		{
			onSent(new List<string>(to));
		}
	}
}
