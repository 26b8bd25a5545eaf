/// <summary>
/// One platform's social services. Friends and leaderboards come from the game server rather than
/// the platform, and the sign-in stand-ins serve no pictures.
/// </summary>
public class SocialServices : ISocialServices
{
	private readonly ISocialLogin _login;

	public SocialServices(ISocialLogin login)
	{
		_login = login;
	}

	public ISocialLogin GetLogin()
	{
		return _login;
	}

	public ISocialFriends GetFriends()
	{
		return null;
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
