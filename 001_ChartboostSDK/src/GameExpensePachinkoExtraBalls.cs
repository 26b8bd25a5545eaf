/// <summary>
/// Records buying extra pachinko balls as an in-game expense, with the price's loot item and
/// amount, count and extra, built once and returned on every request.
/// </summary>
public class GameExpensePachinkoExtraBalls : AnalyticEvents, IValnevexEvent
{
	private ValnevexEventData _rdData;

	public GameExpensePachinkoExtraBalls(LootItemAmount price, int count, int extra)
	{
		_rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.inGameExpense, PRTAnalyticEventAction.extraPachinkoBalls.ToString(), price.LootItemId, null, null,
			price.Amount, count, extra);
	}

	public ValnevexEventData ToValnevexEventData()
	{
		return _rdData;
	}
}
