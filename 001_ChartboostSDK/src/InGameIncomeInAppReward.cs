/// <summary>
/// Income analytics event for a reward from an in-app purchase, tagged with the purchase's IAP id
/// and built once at construction.
/// </summary>
public class InGameIncomeInAppReward : AnalyticEvents, IValnevexEvent
{
	private ValnevexEventData _rdData;

	public InGameIncomeInAppReward(GameIAP iap, Reward reward)
	{
		_rdData = PRTAnalyticsUtil.CreateRewardEvent(ValnevexAnalyticsManager.EventCategory.inGameIncome, PRTAnalyticEventAction.inAppReward, reward, iap.IAPID);
	}

	public ValnevexEventData ToValnevexEventData()
	{
		return _rdData;
	}
}
