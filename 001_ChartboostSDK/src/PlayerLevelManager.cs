/// <summary>
/// The local player's level now (Current) and when the run began (Previous, taken by Create).
/// </summary>
public class PlayerLevelManager : AutoSingleton<PlayerLevelManager>
{
	private PlayerLevel _previous;

	public PlayerLevel Current
	{
		get { return new PlayerLevel(AutoSingleton<GameStateLocalManager>.Instance.State.Profile.XP.Value); }
	}

	public PlayerLevel Previous
	{
		get { return _previous ?? Current; }
	}

	public void Create()
	{
		_previous = Current;
	}
}
