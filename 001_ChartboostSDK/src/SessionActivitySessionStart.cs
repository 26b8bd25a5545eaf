/// <summary>
/// Builds the session-start analytics data once, in the constructor, and returns that same object
/// on every ToValnevexEventData call.
/// </summary>
public class SessionActivitySessionStart : AnalyticEvents, IValnevexEvent
{
	private ValnevexEventData _rdData;

	public SessionActivitySessionStart()
	{
		_rdData = ValnevexAnalyticsManager.ToData(ValnevexAnalyticsManager.EventCategory.sessionActivity, PRTAnalyticEventAction.sessionStart.ToString(), null, null, null, int.MaxValue, int.MaxValue, int.MaxValue);
	}

	public ValnevexEventData ToValnevexEventData()
	{
		return _rdData;
	}
}
