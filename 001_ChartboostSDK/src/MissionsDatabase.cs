/*
 * Parses the tab-separated "Missions" table into mission configs keyed by MissionType and serves
 * lookups from it. ParseConfig must run before GetConfigs or GetConfig, since it creates the
 * dictionary.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MissionsDatabase : IDatabase
{
    private Dictionary<MissionType, MissionConfig> _missions;

    public MissionsDatabase()
    {
       
    }

    public string GetConfigName()
    {
        return "Missions";
    }
    public void ParseConfig(string config)
    {
        _missions = new Dictionary<MissionType, MissionConfig>();
        CSVData csv = new CSVData(config, '\t');
        for(int i = 0; i < csv.Count; i++)
        {
            string type = csv.GetString(i, "Type");
            // Rows with an empty Type are skipped. The GroupID column gives the key, falling back
            // to MissionType.invalid when it does not parse, and Dictionary.Add throws if two rows
            // end up with the same key.
            if(type != string.Empty)
            {
                MissionConfig missionConfig = new MissionConfig()
                {
                    Type = type,
                    Title = csv.GetString(i, "Title"),
                    Description = csv.GetString(i, "Description"),
                    Icon = csv.GetString(i, "Icon"),
                    ID = EnumUtil.Parse(csv.GetString(i, "GroupID"), MissionType.invalid),
                    RewardsIds = GetRewardIds(csv.GetString(i, "RewardId").arrayListFromJson()),
                    ObjectiveMin = csv.GetFloat(i,"ObjectiveMin"),
                    ObjectiveMax = csv.GetFloat(i,"ObjectiveMax"),
                    LevelMax = csv.GetInt(i,"LevelMax")
                };
                _missions.Add(missionConfig.ID, missionConfig);
            }
        }
    }

    List<string> GetRewardIds(System.Collections.ArrayList rewardsArray)
    {
        List<string> ids = new List<string>();
        if (rewardsArray != null)
        {
            foreach (var entry in rewardsArray)
            {
                // An entry that is not a string is added as null.
                string id = entry as string;
                ids.Add(id);
            }
        }
        else
        {
            // When the RewardId cell yields no array, the config gets an empty reward list after
            // this warning.
            UnityEngine.Debug.LogWarning("Missins database error with RewardId column");
        }

        return ids;
    }

    public List<MissionConfig> GetConfigs()
    {
        return new List<MissionConfig>(_missions.Values);
    }

    public MissionConfig GetConfig(MissionType type)
    {
        if(_missions.ContainsKey(type))
        {
            return _missions[type];

        }
        Debug.LogWarning("Can't find this mission config in database: " + type);

        // Unknown types get the shared Invalid config instead of an exception.
        return MissionConfig.Invalid;
    }
}
