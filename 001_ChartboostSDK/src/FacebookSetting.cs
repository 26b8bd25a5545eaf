/// <summary>
/// The game's Facebook settings, from the generated secrets.
/// </summary>
public static class FacebookSetting
{
	public static string InviteMessage
	{
		get { return ValnevexSecretGenerated.Facebook_app_invite_message; }
	}
}
