/// <summary>
/// Analytics event, built once at construction, that reports a run's slam count, mine explosion
/// count and best stunt score under its game mode id; the getter returns it unchanged.
/// </summary>
public class GamePlayEndRunResultsDetails : AnalyticEvents, IValnevexEvent
{
	private ValnevexEventData _rdData;

	public GamePlayEndRunResultsDetails(RoadTripGameStats stats, GameSetup setup)
	{
		_rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.gamePlay, PRTAnalyticEventAction.endRunResultsDetails.ToString(), setup.GameModeEvent.ModeID, null, null,
			stats.SlamCount, stats.MineExplosionCount, stats.BestStuntScore);
	}

	public ValnevexEventData ToValnevexEventData()
	{
		return _rdData;
	}
}
