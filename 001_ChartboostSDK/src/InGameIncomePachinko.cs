/// <summary>
/// Income analytics event for a pachinko reward, carrying the game mode id and run distance with
/// the reward, built once at construction.
/// </summary>
public class InGameIncomePachinko : AnalyticEvents, IValnevexEvent
{
	private ValnevexEventData _rdData;

	public InGameIncomePachinko(string modeId, Reward reward, int distance)
	{
		_rdData = PRTAnalyticsUtil.CreateRewardEvent(ValnevexAnalyticsManager.EventCategory.inGameIncome, PRTAnalyticEventAction.pachinko, reward, modeId, distance);
	}

	public ValnevexEventData ToValnevexEventData()
	{
		return _rdData;
	}
}
