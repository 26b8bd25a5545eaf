/*
 * Contract for signing in on one social platform: Login reports through onSuccess or onError with
 * a message, beside login state queries and user, token, and name accessors.
 */
using System;

public interface ISocialLogin
{
    SocialPlatformType GetPlatformType();
    void Login( Action onSuccess, Action<string> onError );

    void Logout();
    bool IsLoggedIn();
    bool IsLoggingIn();

    User GetUser();
    string GetSecurityToken();
    string GetUserName( string playerId );
}
