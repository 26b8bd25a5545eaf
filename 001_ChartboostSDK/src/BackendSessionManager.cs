using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds the server session: its token and the identity of the latest session, which is kept on the
/// device so the game knows its account before the next session starts. The device is named to the
/// server by an id made once and kept in Preference, and by the social accounts signed in on it, which the
/// server links to the account; a sign-in during a session starts a new one to link it, then sends the friends.
/// </summary>
public class BackendSessionManager : DontDestroyAutoSingleton<BackendSessionManager>
{
	public const string PREFERENCE_IDENTITY = "BackendSessionIdentity";
	public const string PREFERENCE_DEVICE_ID = "BackendDeviceId";

	public static event Action<Identity> SessionIdentityUpdatedEvent;

	private Identity _latestSessionIdentity;

	public string Token { get; private set; }

	public Identity LatestSessionIdentity
	{
		get { return _latestSessionIdentity; }
	}

	protected override void OnAwake()
	{
		_latestSessionIdentity = new Identity(Preference.GetString(PREFERENCE_IDENTITY, "{}").hashtableFromJson());
		SocialManager.OnLoginEvent += (platform, login) =>
		{
			if (IsSessionValid())
			{
				StartSession((status, identities) => AutoSingleton<SocialManager>.Instance.UpdateFriendIds(platform), error => { });
			}
		};
		base.OnAwake();
	}

	public bool IsSessionValid()
	{
		return !string.IsNullOrEmpty(Token);
	}

	/// <summary>
	/// onStarted gets the session status and every identity linked to this device.
	/// </summary>
	public void StartSession(Action<StartSessionStatusEnum, List<Identity>> onStarted, Action<string> onError)
	{
		Hashtable request = new Hashtable();
		request["DeviceId"] = GetDeviceId();
		AddSocialAccount(request, AutoSingleton<SocialLoginFacebook>.Instance, "FacebookId", "FacebookName");
		AddSocialAccount(request, AutoSingleton<SocialLoginGameCenter>.Instance, "GameCenterId", "GameCenterAlias");
		AddSocialAccount(request, AutoSingleton<SocialLoginGooglePlay>.Instance, "GoogleId", "GoogleName");
		BackendSessionApiClient.StartSession(request, sessionStart =>
		{
			OnSessionStarted(sessionStart);
			onStarted(sessionStart.Status, sessionStart.Identities);
		}, onError);
	}

	/// <summary>
	/// Moves the session to another of the identities the session start listed.
	/// </summary>
	public void SelectIdentity(Identity identity, Action onSelected, Action<string> onError)
	{
		BackendSessionApiClient.SelectIdentity(identity.GetValnevexId(), sessionStart =>
		{
			OnSessionStarted(sessionStart);
			onSelected();
		}, onError);
	}

	public void EndSession()
	{
		if (IsSessionValid())
		{
			BackendSessionApiClient.EndSession();
			Token = null;
		}
	}

	private void OnSessionStarted(SessionStart sessionStart)
	{
		Token = sessionStart.Token;
		_latestSessionIdentity = sessionStart.Identity;
		Preference.SetString(PREFERENCE_IDENTITY, _latestSessionIdentity.ToJsonData().toJson());
		Preference.Save();
		if (SessionIdentityUpdatedEvent != null)
		{
			SessionIdentityUpdatedEvent(_latestSessionIdentity);
		}
	}

	private static void AddSocialAccount(Hashtable request, ISocialLogin login, string idKey, string nameKey)
	{
		if (login.IsLoggedIn())
		{
			request[idKey] = login.GetUser().Id;
			request[nameKey] = login.GetUserName(login.GetUser().Id);
		}
	}

	private static string GetDeviceId()
	{
		string deviceId = Preference.GetString(PREFERENCE_DEVICE_ID, null);
		if (string.IsNullOrEmpty(deviceId))
		{
			deviceId = Guid.NewGuid().ToString("N");
			Preference.SetString(PREFERENCE_DEVICE_ID, deviceId);
			Preference.Save();
		}
		return deviceId;
	}
}
