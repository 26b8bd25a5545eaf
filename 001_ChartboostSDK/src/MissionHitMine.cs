public class MissionHitMine : MissionInGame
{
    public MissionHitMine(MissionConfig config, float objective, string rewardId) : base(config, objective, rewardId)
    {
        
    }

    public override void RegisterEvents()
    {
        GameEvents.GameStatsMineExplosionUpdateEvent += OnGameStatsMineExplosionUpdate;
        base.RegisterEvents();
    }

    public override void UnRegisterEvents()
    {
        GameEvents.GameStatsMineExplosionUpdateEvent -= OnGameStatsMineExplosionUpdate;
        base.UnRegisterEvents();
    }

    /// <summary>
    /// explosionCount is a total, so it replaces Progress rather than adding to it.
    /// </summary>
    private void OnGameStatsMineExplosionUpdate(int explosionCount)
    {
        Progress = explosionCount;
        OnProgressUpdate();
    }
}
