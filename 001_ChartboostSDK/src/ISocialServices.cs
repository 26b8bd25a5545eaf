/// <summary>
/// Groups one platform's login, friends, and leaderboard services plus picture URLs.
/// </summary>
public interface ISocialServices
{
    ISocialLogin GetLogin();

    ISocialFriends GetFriends();

    ISocialLeaderboard GetLeaderboards();

    string GetPictureUrl(string userId);
}
