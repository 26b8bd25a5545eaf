/*
 * Loads game mode configs from a tab-separated table named GameModes, one row per mode, whose
 * Visuals, Requirements, GameConditions and ScoreData cells hold JSON. ParseConfig must run before
 * any lookup, since it creates the dictionary the getters read, and a later call replaces that
 * dictionary. Lookups by ID return GameModeConfig.Invalid when the ID is absent. GetScoreDatas
 * turns a config's leaderboard IDs into score descriptions via the leaderboards database.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GameModeDatabase : IDatabase
{
    #region Members

    private Dictionary<string, GameModeConfig> _gameModeConfigs;

    #endregion

    #region IDatabase implementation

    public string GetConfigName()
    {
        return "GameModes";
    }

    public void ParseConfig(string config)
    {
        _gameModeConfigs = new Dictionary<string, GameModeConfig>();

        CSVData csvData = new CSVData(config, '\t');
        for (int i = 0; i < csvData.Count; ++i)
        {
            string gameModeID = csvData.GetString(i, "GameModeID");
            // Rows with an empty or missing GameModeID are skipped.
            if (string.IsNullOrEmpty(gameModeID) == false)
            {
                GameModeConfig cfg;
                // Every field of this struct local is assigned before the value is added, as C#
                // requires before a struct can be used.
                cfg.GameModeID = gameModeID;

                string visuals = csvData.GetString(i, "Visuals");
                cfg.Visuals = GameModeVisuals.FromJsonData(visuals.hashtableFromJson());

                string requirements = csvData.GetString(i, "Requirements");
                cfg.Requirements = GameModeRequirements.FromJson(requirements.hashtableFromJson());

                string conds = csvData.GetString(i, "GameConditions");
                cfg.GameConditions = GameModeConditions.FromJsonData(conds.hashtableFromJson());

                cfg.ScoreDatas = new List<string>();
                string scoreDatas = csvData.GetString(i, "ScoreData");
                ArrayList scoreDatasJson = scoreDatas.arrayListFromJson();
                // When arrayListFromJson returns null, the list stays empty, and non-string items
                // become null entries.
                if (scoreDatasJson != null)
                {
                    foreach (var data in scoreDatasJson)
                    {
                        cfg.ScoreDatas.Add(data as string);
                    }
                }

                // Dictionary.Add throws on a repeated key, so each GameModeID must appear in only
                // one row.
                _gameModeConfigs.Add(gameModeID, cfg);
            }
        }
    }

    #endregion

    #region Methods

    public List<GameModeScoreData> GetScoreDatas(GameModeConfig config)
    {
        var results = new List<GameModeScoreData>();

        foreach (var gameModeScore in config.ScoreDatas)
        {
            LeaderboardsConfig lbConfig = Databases.LeaderboardsDB.GetConfig(gameModeScore);

            // Leaderboard IDs whose config comes back with the invalid category are dropped, and
            // each kept entry is marked as a valid score.
            if (lbConfig.Category != LeaderboardsConfig.Invalid.Category)
            {
                GameModeScoreData scoreData = new GameModeScoreData(lbConfig.Category, lbConfig.BiggerIsBetter, true, gameModeScore);
                results.Add(scoreData);
            }
        }

        return results;
    }

    #endregion

    #region Static GameMode related methods
    public Dictionary<string, GameModeConfig> GetAllConfigs()
    {
        // Returns the internal dictionary itself, so changes made by the caller alter the
        // database's contents.
        return _gameModeConfigs;
    }

    public GameModeConfig GetRoadtripConfig()
    {
        if (_gameModeConfigs.ContainsKey("roadtrip"))
        {
            return _gameModeConfigs["roadtrip"];
        }

        return GameModeConfig.Invalid;
    }
    public GameModeConfig GetTutorialConfig()
    {
        if (_gameModeConfigs.ContainsKey("tutorial"))
        {
            return _gameModeConfigs["tutorial"];
        }

        return GameModeConfig.Invalid;
    }

    public GameModeConfig GetConfig(string id)
    {
        if (_gameModeConfigs.ContainsKey(id))
        {
            return _gameModeConfigs[id];
        }

        return GameModeConfig.Invalid;
    }

    #endregion

}
