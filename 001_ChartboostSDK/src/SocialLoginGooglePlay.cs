/*
 * Google Play sign-in for SocialLogin: login state, user id, name, sign-in and sign-out all come
 * from PlatformSignIn.GooglePlay, whose Login result SocialLogin.Login turns into success or
 * error.
 */
using System;

public class SocialLoginGooglePlay : SocialLogin<SocialLoginGooglePlay>
{
	public override SocialPlatformType GetPlatformType() { return SocialPlatformType.googlePlay; }

	public override bool IsLoggedIn() { return PlatformSignIn.GooglePlay.IsLoggedIn; }

	protected override string UserId { get { return PlatformSignIn.GooglePlay.UserId; } }

	protected override string UserName { get { return PlatformSignIn.GooglePlay.UserName; } }

	protected override void SignIn(Action<bool> onResult) { PlatformSignIn.GooglePlay.Login(onResult); }

	protected override void SignOut() { PlatformSignIn.GooglePlay.Logout(); }
}
