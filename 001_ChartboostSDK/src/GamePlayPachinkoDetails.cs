/// <summary>
/// Analytics event for a pachinko reward, built at construction from the mode id, reward count and
/// run distance, with int.MaxValue as the third value.
/// </summary>
public class GamePlayPachinkoDetails : AnalyticEvents, IValnevexEvent
{
	private ValnevexEventData _rdData;

	public GamePlayPachinkoDetails(string modeId, RoadTripGameStats stats, int rewardCount)
	{
		_rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.gamePlay, PRTAnalyticEventAction.pachinkoRewardDetails.ToString(), modeId, null, null,
			rewardCount, stats.Distance, int.MaxValue);
	}

	public ValnevexEventData ToValnevexEventData()
	{
		return _rdData;
	}
}
