/// <summary>
/// One platform's social services: its sign-in and its friends (null where the platform has none).
/// Leaderboards come from the game server rather than the platform, and the sign-in stand-ins serve no pictures.
/// </summary>
public class SocialServices : ISocialServices
{
	private readonly ISocialLogin _login;
	private readonly ISocialFriends _friends;

	public SocialServices(ISocialLogin login, ISocialFriends friends)
	{
		_login = login;
		_friends = friends;
	}

	public ISocialLogin GetLogin()
	{
		return _login;
	}

	public ISocialFriends GetFriends()
	{
		return _friends;
	}

	public ISocialLeaderboard GetLeaderboards()
	{
		return null;
	}

	public string GetPictureUrl(string userId)
	{
		return string.Empty;
	}
}
