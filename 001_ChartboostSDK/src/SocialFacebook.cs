using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Facebook's friends service: the signed-in user's friends, and invitations and challenges sent to them as
/// app requests whose data names the AppRequestType; and the Facebook helpers of the social screens.
/// </summary>
public class SocialFacebook : ISocialFriends
{
	public static void ShowAlertOnNoInternet()
	{
		ConnectionErrorHandler.OnConnectionError();
	}

	public SocialPlatformType GetPlatformType()
	{
		return SocialPlatformType.facebook;
	}

	public void Invite(List<string> userIds, Action<List<string>> onSuccess, Action<string> onError)
	{
		Hashtable data = new Hashtable();
		data["Type"] = AppRequestType.appRequestInvite.ToString();
		FB.AppRequest(FacebookSetting.InviteMessage.Localize(), userIds, data.toJson(), onSuccess);
	}

	public void Challenge(LeaderboardType type, int score, List<string> userIds, string message, Action<List<string>> onSuccess, Action<string> onError)
	{
		Hashtable data = new Hashtable();
		data["Type"] = AppRequestType.appRequestChallenge.ToString();
		data["Leaderboard"] = type.ToString();
		data["Score"] = score;
		FB.AppRequest(message, userIds, data.toJson(), onSuccess);
	}

	public List<User> GetFriends()
	{
		return new List<string>(FB.FriendIds).ConvertAll(id => new User(id));
	}
}
