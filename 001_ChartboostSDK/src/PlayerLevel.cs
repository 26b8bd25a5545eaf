using System.Collections.Generic;

/// <summary>
/// The player level reached with an amount of XP: the highest level of the PlayerLevels table whose
/// XPRequired it has, at least 1.
/// </summary>
public class PlayerLevel
{
	private readonly int _xp;

	public PlayerLevel(int xp)
	{
		_xp = xp;
		Level = 1;
		List<PlayerLevelConfig> configs = Databases.PlayerLevelDB.Configs();
		for (int level = 1; level < configs.Count; ++level)
		{
			if (configs[level] != null && configs[level].XPRequired <= xp)
			{
				Level = level;
			}
		}
	}

	public int Level { get; private set; }

	public int GetXP()
	{
		return _xp;
	}
}
