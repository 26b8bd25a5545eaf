/*
 * Base for missions tracked outside runs. Handlers attach in Setup unless the mission is already
 * completed, and every progress update, after the completion check, saves the mission through
 * MissionsManager inside a profile transaction.
 */
using UnityEngine;

public abstract class MissionNonInGame : Mission
{
    public MissionNonInGame(MissionConfig config, float objective, string rewardId) : base(config, objective, rewardId)
    {}

    public override void Setup()
    {
        base.Setup();
        if(!this.Completed) {
            this.RegisterEvents();
        }
    }

    protected override void OnProgressUpdate()
    {
        base.OnProgressUpdate();
        GameStateLocalManager.Instance.State.Profile.ExecuteTxn(() => {
            MissionsManager.Instance.UpdateMission(this);
        });
    }
}
