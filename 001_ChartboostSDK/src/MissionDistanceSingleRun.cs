/*
 * Tracks distance driven in one run by copying the distance from each EMCarDistance entity message
 * into Progress, so the value is overwritten, not summed.
 */
using UnityEngine;

public class MissionDistanceSingleRun : MissionInGame
{
    public MissionDistanceSingleRun(MissionConfig config, float distance, string rewardId) : base(config, distance, rewardId)
    {

    }

    public override void RegisterEvents()
    {
        GameEvents.EntityMessageEvent += OnEntityMessage;
        base.RegisterEvents();
    }

    public override void UnRegisterEvents()
    {
        GameEvents.EntityMessageEvent -= OnEntityMessage;
        base.UnRegisterEvents();
    }

    private void OnEntityMessage(EntityMessage message)
    {
        // Once Completed, further distance messages are ignored, so Progress stays at the value
        // that completed it.
        if (!Completed && message is EMCarDistance)
        {
            EMCarDistance carDistance = message as EMCarDistance;
            Progress = carDistance.Distance;
            OnProgressUpdate();
        }
    }
}
