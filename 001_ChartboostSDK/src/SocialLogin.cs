using System;
using UnityEngine;

/// <summary>
/// A platform's sign-in as an ISocialLogin, over the platform's SDK; logins and logouts are told
/// through SocialManager's events. The user's id is null while logged out.
/// </summary>
public abstract class SocialLogin<T> : DontDestroyAutoSingleton<T>, ISocialLogin where T : MonoBehaviour
{
	public abstract SocialPlatformType GetPlatformType();

	public abstract bool IsLoggedIn();

	protected abstract string UserId { get; }

	protected abstract string UserName { get; }

	protected abstract void SignIn(Action<bool> onResult);

	protected abstract void SignOut();

	public void Login(Action onSuccess, Action<string> onError)
	{
		SignIn(ok =>
		{
			if (!ok)
			{
				if (onError != null) onError("login failed");
				return;
			}
			SocialManager.OnLogin(this);
			if (onSuccess != null) onSuccess();
		});
	}

	public void Logout()
	{
		SignOut();
		SocialManager.OnLogout(this);
	}

	public bool IsLoggingIn()
	{
		return false;
	}

	public User GetUser()
	{
		return new User(IsLoggedIn() ? UserId : null);
	}

	public string GetSecurityToken()
	{
		return string.Empty;
	}

	/// <summary>
	/// Only the logged-in user's name is known; empty for any other id.
	/// </summary>
	public string GetUserName(string playerId)
	{
		return IsLoggedIn() && playerId == UserId ? UserName : string.Empty;
	}
}
