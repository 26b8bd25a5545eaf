using System.Collections.Generic;

/// <summary>
/// The player level table ("Level", "XPRequired", "RewardId"), indexed by level.
/// </summary>
public class PlayerLevelDatabase : IDatabase
{
    private List<PlayerLevelConfig> _configs;

    public string GetConfigName()
    {
        return "PlayerLevels";
    }

    public void ParseConfig(string config)
    {
        _configs = new List<PlayerLevelConfig>();

        CSVData data = new CSVData(config, '\t');
        for (int i = 0; i < data.Count; ++i)
        {
            PlayerLevelConfig levelConfig = new PlayerLevelConfig()
            {
                Level = data.GetInt(i, "Level"),
                XPRequired = data.GetInt(i, "XPRequired"),
                RewardId = data.GetString(i, "RewardId")
            };

            while (_configs.Count <= levelConfig.Level)
            {
                _configs.Add(null);
            }
            _configs[levelConfig.Level] = levelConfig;
        }
    }

    /// <summary>
    /// Entry i is level i; levels missing from the table are null (level 0 is never listed).
    /// </summary>
    public List<PlayerLevelConfig> Configs()
    {
        return _configs;
    }
}
