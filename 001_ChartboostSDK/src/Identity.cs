using System.Collections;

/// <summary>
/// An account as the server describes it: the server id, the linked social accounts and, when the
/// server sends it, the account's player profile.
/// </summary>
public class Identity
{
	private readonly Hashtable _data;

	public readonly ValnevexIdentity ValnevexIdentity;
	public readonly PlayerProfile Profile;

	public Identity(Hashtable data)
	{
		_data = data ?? new Hashtable();
		Hashtable valnevex = _data["ValnevexIdentity"] as Hashtable;
		ValnevexIdentity = valnevex == null ? null : new ValnevexIdentity(valnevex);
		Hashtable profile = _data["Profile"] as Hashtable;
		if (profile != null)
		{
			PlayerProfile playerProfile = new PlayerProfile();
			playerProfile.ExecuteTxn(() => playerProfile.ApplyJsonData(profile));
			Profile = playerProfile;
		}
	}

	public string FacebookId { get { return _data["FacebookId"] as string; } }
	public string FacebookName { get { return _data["FacebookName"] as string; } }
	public string GameCenterId { get { return _data["GameCenterId"] as string; } }
	public string GameCenterAlias { get { return _data["GameCenterAlias"] as string; } }
	public string GoogleId { get { return _data["GoogleId"] as string; } }
	public string GoogleName { get { return _data["GoogleName"] as string; } }

	public string GetValnevexId()
	{
		return ValnevexIdentity == null ? string.Empty : ValnevexIdentity.ValnevexId;
	}

	public string GetPublicId()
	{
		return ValnevexIdentity == null ? string.Empty : ValnevexIdentity.PublicId;
	}

	/// <summary>
	/// An account with no social login linked.
	/// </summary>
	public bool IsAnonymous()
	{
		return string.IsNullOrEmpty(FacebookId) && string.IsNullOrEmpty(GameCenterId) && string.IsNullOrEmpty(GoogleId);
	}

	/// <summary>
	/// The identity without its profile, as kept on the device.
	/// </summary>
	public Hashtable ToJsonData()
	{
		Hashtable data = new Hashtable(_data);
		data.Remove("Profile");
		return data;
	}
}
