// Stand-in for the Game Center and Google Play Games sign-ins: a login succeeds as the user named by
// GAMECENTER_USER_ID / GAMECENTER_USER_NAME or GOOGLE_USER_ID / GOOGLE_USER_NAME (or the defaults below).
using System;

public class PlatformSignIn
{
	public static readonly PlatformSignIn GameCenter = new PlatformSignIn("GAMECENTER", "G:1000000001", "Game Center Player");
	public static readonly PlatformSignIn GooglePlay = new PlatformSignIn("GOOGLE", "100000000000000000001", "Google Player");

	public readonly string UserId;
	public readonly string UserName;

	private PlatformSignIn(string prefix, string userId, string userName)
	{
		UserId = Environment.GetEnvironmentVariable(prefix + "_USER_ID") ?? userId;
		UserName = Environment.GetEnvironmentVariable(prefix + "_USER_NAME") ?? userName;
	}

	public bool IsLoggedIn { get; private set; }

	public void Login(Action<bool> onResult)
	{
		IsLoggedIn = true;
		if (onResult != null)
		{
			onResult(true);
		}
	}

	public void Logout()
	{
		IsLoggedIn = false;
	}
}
