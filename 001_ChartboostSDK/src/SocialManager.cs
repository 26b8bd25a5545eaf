using System;
using System.Collections.Generic;

/// <summary>
/// The social platforms the game offers (Facebook and Google Play), and the login and logout events of
/// every platform.
/// </summary>
public class SocialManager : DontDestroyAutoSingleton<SocialManager>
{
	public static event Action<SocialPlatformType, ISocialLogin> OnLoginEvent;
	public static event Action<SocialPlatformType, ISocialLogin> OnLogoutEvent;

	public ISocialServices Facebook { get; private set; }

	public ISocialServices GooglePlay { get; private set; }

	protected override void OnAwake()
	{
		Facebook = new SocialServices(AutoSingleton<SocialLoginFacebook>.Instance, new SocialFacebook());
		GooglePlay = new SocialServices(AutoSingleton<SocialLoginGooglePlay>.Instance, null);
	}

	/// <summary>
	/// The picture of the first platform id given (Game Center has no pictures).
	/// </summary>
	public string GetPictureUrl(string facebookId, string gameCenterId, string googleId)
	{
		return !string.IsNullOrEmpty(facebookId) ? Facebook.GetPictureUrl(facebookId) : GooglePlay.GetPictureUrl(googleId);
	}

	/// <summary>
	/// After a Facebook sign-in, tells the game server who the user's friends are; its answer (the remote state) lists
	/// the players linked to them as the friends.
	/// </summary>
	public void UpdateFriendIds(SocialPlatformType platform)
	{
		if (platform == SocialPlatformType.facebook)
		{
			GameStateSyncOpExecutor.UpdateIds(Facebook.GetFriends().GetFriends().ConvertAll(u => u.Id), new List<string>(), () => { });
		}
	}

	public static void OnLogin(ISocialLogin login)
	{
		if (OnLoginEvent != null)
		{
			OnLoginEvent(login.GetPlatformType(), login);
		}
	}

	public static void OnLogout(ISocialLogin login)
	{
		if (OnLogoutEvent != null)
		{
			OnLogoutEvent(login.GetPlatformType(), login);
		}
	}
}
