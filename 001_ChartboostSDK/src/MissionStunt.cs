/*
 * Flip missions count back flips and front flips in each batch of landed stunts and skip other
 * stunt types. Example: a batch of a back flip, a front flip and one other stunt adds 2.
 */
using System.Collections.Generic;

public class MissionFlip : MissionInGame
{
    public MissionFlip(MissionConfig config, float objective, string rewardId) : base(config, objective, rewardId)
    {
        
    }

    public override void RegisterEvents()
    {
        GameEvents.StuntsLandedEvent += OnStuntsLanded;
        base.RegisterEvents();
    }

    public override void UnRegisterEvents()
    {
        GameEvents.StuntsLandedEvent -= OnStuntsLanded;
        base.UnRegisterEvents();
    }

    private void OnStuntsLanded(List<StuntEvent> stunts)
    {
        // Flips are summed across batches and runs.
        Progress += stunts.FindAll(s => s == StuntEvent.backFlip || s == StuntEvent.frontFlip).Count;
        OnProgressUpdate();
    }
}



public class MissionFlipSingleRun : MissionInGame
{
    public MissionFlipSingleRun(MissionConfig config, float objective, string rewardId) : base(config, objective, rewardId)
    {

    }

    public override void RegisterEvents()
    {
        GameEvents.StuntsLandedEvent += OnStuntsLanded;
        // Progress is reset before the base registration, so the count starts from zero each time
        // the mission registers its events.
        Progress = 0;
        base.RegisterEvents();
    }

    public override void UnRegisterEvents()
    {
        GameEvents.StuntsLandedEvent -= OnStuntsLanded;
        base.UnRegisterEvents();
    }

    private void OnStuntsLanded(List<StuntEvent> stunts)
    {
        // Batches landed within one registration still add up.
        Progress += stunts.FindAll(s => s == StuntEvent.backFlip || s == StuntEvent.frontFlip).Count;
        OnProgressUpdate();
    }
}
