/*
 * Facebook sign-in for SocialLogin: each abstract member forwards to the FB wrapper, so login
 * state, user id and name are whatever FB reports.
 */
using System;

public class SocialLoginFacebook : SocialLogin<SocialLoginFacebook>
{
	public override SocialPlatformType GetPlatformType() { return SocialPlatformType.facebook; }

	public override bool IsLoggedIn() { return FB.IsLoggedIn; }

	protected override string UserId { get { return FB.UserId; } }

	protected override string UserName { get { return FB.UserName; } }

	protected override void SignIn(Action<bool> onResult) { FB.Login(onResult); }

	protected override void SignOut() { FB.Logout(); }
}
