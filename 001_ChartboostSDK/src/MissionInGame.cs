/*
 * Base for missions that track a single game run. It attaches its handlers at game start unless
 * the mission is already completed, and detaches them when the run ends.
 */
using UnityEngine;

public abstract class MissionInGame : Mission
{
    public MissionInGame(MissionConfig config, float objective, string rewardId) : base(config, objective, rewardId)
    {}

    public override void OnGameStart(GameSetup setup)
    {
        if(!this.Completed) {
            this.RegisterEvents();
        }
    }

    public override void OnEndRun(RoadTripGameStats stats, GameSetup setup)
    {
        this.UnRegisterEvents();
    }
}
