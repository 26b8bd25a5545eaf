/*
 * Holds one row of mission settings from MissionsDatabase. Invalid is returned for unknown types:
 * Type "invalid", empty text fields and reward list, and every other field left at its default.
 */
using System.Collections.Generic;

public struct MissionConfig
{
    public MissionType ID;
    public string Type;
    public string Title;
    public string Description;
    public string Icon;
    public List<string> RewardsIds;
    public float ObjectiveMin;
    public float ObjectiveMax;
    public int LevelMax;

    public static MissionConfig Invalid = new MissionConfig { Type = "invalid", Title = string.Empty, Description = string.Empty, Icon = string.Empty, RewardsIds = new List<string>() };
}
