using System;

/// <summary>
/// The player as the menus show them: the name of the first logged-in platform (else a guest name
/// with the public id), and their picture.
/// </summary>
public static class GameSocialHelper
{
	public static string GetLoggedUserName()
	{
		ISocialLogin[] logins = { AutoSingleton<SocialLoginFacebook>.Instance, AutoSingleton<SocialLoginGooglePlay>.Instance, AutoSingleton<SocialLoginGameCenter>.Instance };
		ISocialLogin login = Array.Find(logins, l => l.IsLoggedIn());
		return login != null
			? login.GetUserName(login.GetUser().Id)
			: "txt_guest".Localize() + AutoSingleton<BackendSessionManager>.Instance.LatestSessionIdentity.GetPublicId();
	}

	public static string GetLoggedUserPictureUrl()
	{
		return AutoSingleton<SocialManager>.Instance.GetPictureUrl(
			AutoSingleton<SocialLoginFacebook>.Instance.GetUser().Id,
			AutoSingleton<SocialLoginGameCenter>.Instance.GetUser().Id,
			AutoSingleton<SocialLoginGooglePlay>.Instance.GetUser().Id);
	}
}
