/// <summary>
/// Base of the analytics events; each also implements the sinks it goes to (IValnevexEvent,
/// IFacebookEvent).
/// </summary>
public abstract class AnalyticEvents
{
}
