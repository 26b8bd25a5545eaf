/*
 * Contract for one social platform's friend features: Invite and Challenge report back through
 * onSuccess with a list of user ids or through onError with a message string, and GetFriends
 * returns a User list.
 */
using System;
using System.Collections.Generic;

public interface ISocialFriends
{
    SocialPlatformType GetPlatformType();

    void Invite(List<string> userIds,
                Action<List<string>> onSuccess,
                Action<string> onError);

    void Challenge(LeaderboardType type, int score, List<string> userIds,
                   string message,
                   Action<List<string>> onSuccess,
                   Action<string> onError);

    List<User> GetFriends();
}
