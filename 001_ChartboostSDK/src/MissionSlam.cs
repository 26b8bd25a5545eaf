/// <summary>
/// Two slam missions listen to the same stats event: the single-run one copies the run's slam total
/// into Progress, while the other adds one per event whatever count the event carries.
/// </summary>
public class MissionSlamSingleRun : MissionInGame
{
    public MissionSlamSingleRun(MissionConfig config, float objective, string rewardId) : base(config, objective, rewardId)
    {
        
    }

    public override void RegisterEvents()
    {
        GameEvents.GameStatsSlamUpdateEvent += OnGameStatsSlamUpdate;
        base.RegisterEvents();
    }

    public override void UnRegisterEvents()
    {
        GameEvents.GameStatsSlamUpdateEvent -= OnGameStatsSlamUpdate;
        base.UnRegisterEvents();
    }

    private void OnGameStatsSlamUpdate(int totalSlamCount)
    {
        // Overwriting with the total means Progress reflects only the current run.
        Progress = totalSlamCount;
        OnProgressUpdate();
    }
}


public class MissionSlam : MissionInGame
{
    public MissionSlam(MissionConfig config, float objective, string rewardId) : base(config, objective, rewardId)
    {
        
    }

    public override void RegisterEvents()
    {
        GameEvents.GameStatsSlamUpdateEvent += OnGameStatsSlamUpdate;
        base.RegisterEvents();
    }

    public override void UnRegisterEvents()
    {
        GameEvents.GameStatsSlamUpdateEvent -= OnGameStatsSlamUpdate;
        base.UnRegisterEvents();
    }

    private void OnGameStatsSlamUpdate(int totalSlamCount)
    {
        // Example: three slam updates in one run, then two in the next, leave Progress at 5.
        Progress++;
        OnProgressUpdate();
    }
}
