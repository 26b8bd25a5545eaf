/*
 * Bundles one game mode's parsed settings, and Invalid is the value that database lookups return
 * for unknown IDs. Copying this struct copies only references, so every copy of Invalid shares its
 * visuals, conditions and ScoreDatas list.
 */
using UnityEngine;
using System.Collections.Generic;

public struct GameModeConfig
{
    public static GameModeConfig Invalid = new GameModeConfig()
    {
            GameModeID = "Invalid",
            Visuals = new GameModeVisuals(),
            Requirements = new GameModeRequirements(),
            GameConditions = new GameModeConditions(),
            ScoreDatas = new List<string>()
    };
    
    #region Members

    public string GameModeID;

    public GameModeVisuals Visuals;

    public GameModeRequirements Requirements;

    public GameModeConditions GameConditions;

    public List<string> ScoreDatas;

    #endregion
}
