/*
 * Holds everything one game session needs: the event, its conditions, a location built from them,
 * and the score data with the first entry treated as the main one.
 */
using System.Collections.Generic;

public class GameSetup
{
    public GameSetup( GameModeEvent gme, GameModeConditions conditions, List<GameModeScoreData> scoreDatas, WidgetLeaderboardType leaderboardType )
    {
        GameModeEvent = gme;
        Conditions = conditions;
        // The location is built once from the conditions at construction time.
        Location = Conditions.CreateLocation();
        ScoreDatas = scoreDatas;
        // The score list must have at least one entry; an empty List throws here.
        MainScoreData = ScoreDatas[0];
        LeaderboardType = leaderboardType;
        AllowExit = true;
    }

    public GameModeEvent GameModeEvent { get; private set; }
    public Location Location { get; private set; }
    /// <summary>
    /// The car is not set by the constructor and stays null until assigned.
    /// </summary>
    public CarProfile Car { get; set; }
    public bool AllowExit { get; set; }
    public GameModeConditions Conditions { get; private set; }
    public List<GameModeScoreData> ScoreDatas { get; private set; }
    public GameModeScoreData MainScoreData { get; private set; }
    public WidgetLeaderboardType LeaderboardType { get; private set; }
}
