/// <summary>
/// Sends an analytics event to each sink it supports: the game server and Facebook app events.
/// </summary>
public static class AnalyticsEventDispatcher
{
	public static void OnEvent(AnalyticEvents analyticEvent)
	{
		IValnevexEvent valnevexEvent = analyticEvent as IValnevexEvent;
		if (valnevexEvent != null)
		{
			ValnevexAnalyticsManager.LogEvent(valnevexEvent.ToValnevexEventData());
		}
		IFacebookEvent facebookEvent = analyticEvent as IFacebookEvent;
		if (facebookEvent != null)
		{
			FB.LogAppEvent(facebookEvent.ToFacebookEventData());
		}
	}
}
