/*
 * Reads the tab-separated Rewards table into lists of RewardConfig keyed by RewardID, keeping each
 * id's rows in file order. ParseConfig must run before GetConfigs and replaces all earlier rows.
 */
using System.Collections.Generic;

/// <summary>
/// The Rewards table: rows of RewardConfig grouped by RewardID.
/// </summary>
public class RewardDatabase : IDatabase
{
	private Dictionary<string, List<RewardConfig>> _configs;

	public string GetConfigName()
	{
		return "Rewards";
	}

	public void ParseConfig(string config)
	{
		_configs = new Dictionary<string, List<RewardConfig>>();

		CSVData data = new CSVData(config, '\t');
		for (int i = 0; i < data.Count; ++i)
		{
			// Weight is taken as the cell gives it, without the default of 1 that
			// RewardConfig.FromJsonData applies.
			RewardConfig row = new RewardConfig()
			{
				RewardID = data.GetString(i, "RewardID"),
				Strategy = EnumUtil.Parse(data.GetString(i, "Strategy"), RewardStrategy.fix),
				Weight = data.GetInt(i, "Weight"),
				ContainerType = EnumUtil.Parse(data.GetString(i, "ContainerType"), ContainerType.none),
				RecipeType = EnumUtil.Parse(data.GetString(i, "RecipeType"), RewardRecipeType.rewardId),
				Recipe = data.GetString(i, "Recipe")
			};

			List<RewardConfig> rows;
			// Rows with an empty RewardID are grouped under the empty key like any other id.
			if (!_configs.TryGetValue(row.RewardID, out rows))
			{
				_configs[row.RewardID] = rows = new List<RewardConfig>();
			}
			rows.Add(row);
		}
	}

	/// <summary>
	/// The rows of the reward; empty for an unknown id.
	/// </summary>
	public List<RewardConfig> GetConfigs(string rewardId)
	{
		List<RewardConfig> rows;
		// Null is checked first because a Dictionary lookup throws on a null key. The stored list
		// itself is returned, so callers that change it change the table.
		return rewardId != null && _configs.TryGetValue(rewardId, out rows) ? rows : new List<RewardConfig>();
	}
}
