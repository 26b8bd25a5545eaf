// Stand-in for the Facebook SDK: init succeeds, a login succeeds as the configured user
// (FACEBOOK_USER_ID / FACEBOOK_USER_NAME, or the defaults below), app events are recorded.
using System;
using System.Collections.Generic;

public static class FB
{
	public static string UserId = Environment.GetEnvironmentVariable("FACEBOOK_USER_ID") ?? "100000000000001";
	public static string UserName = Environment.GetEnvironmentVariable("FACEBOOK_USER_NAME") ?? "Facebook Player";
	public static readonly List<FacebookEventData> LoggedEvents = new List<FacebookEventData>();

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
}
