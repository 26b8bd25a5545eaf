/*
 * Game Center sign-in for SocialLogin: each member forwards to PlatformSignIn.GameCenter, and the
 * bool its Login reports decides whether SocialLogin.Login raises the login event or calls
 * onError.
 */
using System;

public class SocialLoginGameCenter : SocialLogin<SocialLoginGameCenter>
{
	public override SocialPlatformType GetPlatformType() { return SocialPlatformType.gameCenter; }

	public override bool IsLoggedIn() { return PlatformSignIn.GameCenter.IsLoggedIn; }

	protected override string UserId { get { return PlatformSignIn.GameCenter.UserId; } }

	protected override string UserName { get { return PlatformSignIn.GameCenter.UserName; } }

	protected override void SignIn(Action<bool> onResult) { PlatformSignIn.GameCenter.Login(onResult); }

	protected override void SignOut() { PlatformSignIn.GameCenter.Logout(); }
}
