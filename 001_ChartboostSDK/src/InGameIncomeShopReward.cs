/// <summary>
/// Income analytics event for a reward bought in the shop, tagged with the product id and built
/// once at construction.
/// </summary>
public class InGameIncomeShopReward : AnalyticEvents, IValnevexEvent
{
	private ValnevexEventData _rdData;

	public InGameIncomeShopReward(string productId, Reward reward)
	{
		_rdData = PRTAnalyticsUtil.CreateRewardEvent(ValnevexAnalyticsManager.EventCategory.inGameIncome, PRTAnalyticEventAction.shopReward, reward, productId);
	}

	public ValnevexEventData ToValnevexEventData()
	{
		return _rdData;
	}
}
