/*
 * Multi-run distance mission. It banks each finished run's distance in _totalDistance, and during
 * a run it shows the banked total plus the live distance from EMCarDistance messages.
 */
using UnityEngine;
using System.Collections;

public class MissionDistance : MissionInGame
{
    private int _totalDistance;
    private int _currentDistance;

    public MissionDistance(MissionConfig config, float distance, string rewardId) : base(config, distance, rewardId)
    {}

    public override void RegisterEvents()
    {
        GameEvents.EntityMessageEvent += this.OnEntityMessage;
        base.RegisterEvents();
    }

    public override void UnRegisterEvents()
    {
        GameEvents.EntityMessageEvent -= this.OnEntityMessage;
        base.UnRegisterEvents();
    }

    private void OnEntityMessage(EntityMessage message)
    {
        if(!Completed && message as EMCarDistance != null) {
            EMCarDistance cd = message as EMCarDistance;
            _currentDistance = cd.Distance;
            // Live progress is the banked total plus the current run: 400 banked and 150 this run
            // gives 550.
            Progress = _totalDistance + _currentDistance;
            this.OnProgressUpdate();
        }
    }

    public override void OnEndRun(RoadTripGameStats stats, GameSetup setup)
    {
        if(!Completed && Registered) {
            if(_currentDistance != stats.Distance) {
                Debug.LogWarning("Mission distance not synced properly.. current: " + _currentDistance + ", stats: " + stats.Distance);
            }
            // Banks only runs the mission was registered for, capped at Objective: 400 + 700 with
            // an Objective of 1000 gives 1000.
            _totalDistance = Mathf.RoundToInt(Mathf.Min(_totalDistance + stats.Distance, this.Objective));
            Progress = _totalDistance;
            _currentDistance = 0;
        }
        base.OnEndRun(stats, setup);
    }

    public override void SetCustomData(Hashtable customData)
    {
        base.SetCustomData(customData);
        // Restores the bank from the saved Progress, which is already capped at Objective.
        _totalDistance = Mathf.RoundToInt(Progress);
    }
}
