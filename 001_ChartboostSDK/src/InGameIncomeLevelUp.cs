/// <summary>
/// Income analytics event for a level-up reward, built once through
/// PRTAnalyticsUtil.CreateRewardEvent and returned as is.
/// </summary>
public class InGameIncomeLevelUp : AnalyticEvents, IValnevexEvent
{
	private ValnevexEventData _rdData;

	public InGameIncomeLevelUp(Reward reward)
	{
		_rdData = PRTAnalyticsUtil.CreateRewardEvent(ValnevexAnalyticsManager.EventCategory.inGameIncome, PRTAnalyticEventAction.levelUp, reward);
	}

	public ValnevexEventData ToValnevexEventData()
	{
		return _rdData;
	}
}
