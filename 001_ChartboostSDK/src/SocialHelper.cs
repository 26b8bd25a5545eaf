using System;
using System.Collections.Generic;

/// <summary>
/// Friends as the leaderboards show them.
/// </summary>
public static class SocialHelper
{
	/// <summary>
	/// Null for no friend.
	/// </summary>
	public static string GetFriendsName(Friend friend)
	{
		return friend == null ? null : friend.DisplayName;
	}

	/// <summary>
	/// Sends the challenge to the friend's Facebook account through Facebook's friends service.
	/// </summary>
	public static void ChallengeFriend(LeaderboardType type, int score, Friend friend, Action<List<string>> onSuccess, Action<string> onError)
	{
		AutoSingleton<SocialManager>.Instance.Facebook.GetFriends().Challenge(type, score, new List<string> { friend.FacebookID },
			FacebookSetting.InviteMessage.Localize(), onSuccess, onError);
	}
}
