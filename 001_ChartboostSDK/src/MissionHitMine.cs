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
    /// Each explosion adds one, so progress adds up across runs (explosionCount is the run's total).
    /// </summary>
    private void OnGameStatsMineExplosionUpdate(int explosionCount)
    {
        Progress++;
        OnProgressUpdate();
    }
}
