/// <summary>
/// The Tapjoy offer wall, when TAPJOY_ENABLED and Tapjoy is connected. Rewards come only from Tapjoy's
/// own currency callbacks.
/// </summary>
public class GameTapjoyManager : DontDestroyAutoSingleton<GameTapjoyManager>
{
	public bool IsTapjoySupported()
	{
		return Databases.KeyValueDB.Get(KeyValues.TAPJOY_ENABLED, false) && Tapjoy.IsConnected;
	}

	public void ShowOfferwall(string placement)
	{
		Tapjoy.ShowPlacement(placement);
	}
}
