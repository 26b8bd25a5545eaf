/// <summary>
/// Reads on a player profile.
/// </summary>
public static class PlayerProfileHelper
{
	public static int GetPlayerLevel(PlayerProfile profile)
	{
		return new PlayerLevel(profile.XP.Value).Level;
	}
}
