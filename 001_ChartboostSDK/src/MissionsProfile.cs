/*
 * Holds saved mission state: a dictionary of mission nodes keyed by mission ID string, plus the
 * time of the last generation. MissionsManager adds a node when it creates a mission, rewrites the
 * node's data after runs, and removes it on collect or refill. Each node keeps the mission's id,
 * its custom data as JSON and its position in the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class MissionsProfile : CustomDataNode<MissionsProfile>
{
    private readonly DictDataNode<MissionDataNode> _currentMissions;
    private readonly DateTimeDataNode _generationTime;
    public MissionsProfile() : base(true)
    {
        _currentMissions = AddChild("CurrentMissions", new DictDataNode<MissionDataNode>(false));
        _generationTime = AddChild("GenerationTime", new DateTimeDataNode(DateTime.MinValue, true));
    }

    public DictDataNode<MissionDataNode> CurrentMissionData { get { return _currentMissions; } }
    public DateTimeDataNode GenerationTime { get { return _generationTime; } }

    public void OnNewMission(int index, Mission mission)
    {
        // Null missions, and missions whose ID equals the Invalid config's ID, are not stored.
        if (mission == null || mission.ID == MissionConfig.Invalid.ID)
        {
            return;
        }

        // Because the key is the ID string, at most one mission per ID is saved, and a duplicate
        // keeps the first entry.
        if (_currentMissions.ContainsKey(mission.ID.ToString()))
        {
            SilentDebug.LogWarning("MissionsProfile already contains this mission: " + mission.ID + " of type " + mission.Type);
            return;
        }

        Hashtable customData = mission.GetCustomData();
        // Missions with no custom data are saved with an empty string.
        string dataAsJson = string.Empty;
        if (customData != null)
        {
            dataAsJson = customData.toJson();
        }
        
        MissionDataNode node = new MissionDataNode(mission.ID.ToString(), dataAsJson, index);
        _currentMissions[mission.ID.ToString()] = node;
        
    }

    public void OnMissionUpdate(Mission mission)
    {
        if(_currentMissions.ContainsKey(mission.ID.ToString()))
        {
            Hashtable customData = mission.GetCustomData();
            string dataAsJson = string.Empty;
            if (customData != null)
            {
                dataAsJson = customData.toJson();
            }
            // Only the data is rewritten; the stored index and id stay as first saved.
            _currentMissions[mission.ID.ToString()].Data = dataAsJson;
        }
        else
        {
           
            SilentDebug.LogWarning("MissionsProfile can't update mission " + mission.ID + ". It's not set as a current mission");
        }
    }

    /// <summary>
    /// The result tells Collect whether a reward may be redeemed; an unknown id only logs a
    /// warning.
    /// </summary>
    public bool RemoveCurrentMission(string missionId)
    {
        if (_currentMissions.ContainsKey(missionId))
        {
            _currentMissions.Remove(missionId);
            return true;
        }
        else
        {
            SilentDebug.LogWarning("User has completed a mission who wasn't set as Current in the data node");
            return false;
        }
    }
}

public class MissionDataNode : CustomDataNode<MissionDataNode>
{
    readonly StringDataNode _missionId;
    readonly StringDataNode _missionData;
    readonly IntDataNode _missionIndex;
    /// <summary>
    /// The parameterless form gives an empty id, empty data and index 0.
    /// </summary>
    public MissionDataNode():this(string.Empty, string.Empty, 0)
    {
    }

    public MissionDataNode(string id, string data, int index):base(true)
    {
        _missionId = AddChild("MissionId", new StringDataNode(id));
        _missionData = AddChild("MissionData", new StringDataNode(data));
        _missionIndex = AddChild("MissionIndex", new IntDataNode(index));
    }

    public string Id
    {
        get { return _missionId.Value; }
        set { _missionId.Value = value; }
    }

    public string Data
    {
        get { return _missionData.Value; }
        set { _missionData.Value = value; }
    }

    /// <summary>
    /// Index is the mission's position when it was added, and Load sorts by it.
    /// </summary>
    public int Index
    {
        get { return _missionIndex.Value; }
        set { _missionIndex.Value = value; }
    }
    
}
