/*
 * Parses the tab-separated Leaderboards table into configs keyed by id, which GetConfig then looks
 * up. ParseConfig must run before GetConfig.
 */
using System.Collections.Generic;

/// <summary>
/// Leaderboard kinds by id ("LeaderboardID", "Category", "BiggerIsBetter").
/// </summary>
public class LeaderboardsDatabase : IDatabase
{
    private Dictionary<string, LeaderboardsConfig> _configs;

    public string GetConfigName()
    {
        return "Leaderboards";
    }

    public void ParseConfig(string config)
    {
        _configs = new Dictionary<string, LeaderboardsConfig>();

        CSVData data = new CSVData(config, '\t');
        for (int i = 0; i < data.Count; ++i)
        {
            string id = data.GetString(i, "LeaderboardID");
            // Rows with an empty id are skipped, and a repeated id keeps its last row.
            if (!string.IsNullOrEmpty(id))
            {
                _configs[id] = new LeaderboardsConfig()
                {
                    Category = EnumUtil.Parse(data.GetString(i, "Category"), ScoreCategory.invalid),
                    BiggerIsBetter = data.GetBool(i, "BiggerIsBetter")
                };
            }
        }
    }

    public LeaderboardsConfig GetConfig(string id)
    {
        LeaderboardsConfig config;
        if (id != null && _configs.TryGetValue(id, out config))
        {
            return config;
        }
        // A null or unknown id returns LeaderboardsConfig.Invalid instead of throwing.
        return LeaderboardsConfig.Invalid;
    }
}
