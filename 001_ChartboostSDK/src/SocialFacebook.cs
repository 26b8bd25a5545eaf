/// <summary>
/// Facebook helpers of the social screens.
/// </summary>
public static class SocialFacebook
{
	public static void ShowAlertOnNoInternet()
	{
		ConnectionErrorHandler.OnConnectionError();
	}
}
