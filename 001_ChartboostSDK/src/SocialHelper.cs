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
	/// The Facebook stand-in sends no requests, so a challenge always fails.
	/// </summary>
	public static void ChallengeFriend(LeaderboardType type, int score, Friend friend, Action<List<string>> onSuccess, Action<string> onError)
	{
		onError("Challenges are not available.");
	}
}
