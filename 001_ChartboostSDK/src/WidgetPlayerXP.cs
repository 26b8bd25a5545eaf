using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's XP meter with the level number, shown from a given level and filled towards the
/// current one.
/// </summary>
public class WidgetPlayerXP : WidgetXP
{
	public static WidgetPlayerXP Create(PlayerLevel level)
	{
		WidgetPlayerXP widget = new GameObject(typeof(WidgetPlayerXP).ToString()).AddComponent<WidgetPlayerXP>();
		widget.Setup(level.Level, Progress(level));
		return widget;
	}

	/// <summary>
	/// Share of the way from the level's XP to the next one's; 0 at the top level.
	/// </summary>
	private static float Progress(PlayerLevel level)
	{
		List<PlayerLevelConfig> configs = Databases.PlayerLevelDB.Configs();
		if (level.Level + 1 >= configs.Count || configs[level.Level] == null || configs[level.Level + 1] == null)
		{
			return 0f;
		}
		return Mathf.InverseLerp(configs[level.Level].XPRequired, configs[level.Level + 1].XPRequired, level.GetXP());
	}

	protected override int TargetLevel()
	{
		return AutoSingleton<PlayerLevelManager>.Instance.Current.Level;
	}

	protected override float TargetProgress()
	{
		return Progress(AutoSingleton<PlayerLevelManager>.Instance.Current);
	}

	protected override int MaxLevel()
	{
		return Databases.PlayerLevelDB.Configs().Count - 1;
	}

	protected override string Caption(int level)
	{
		return "txt_accountLevel".Localize(level);
	}
}
