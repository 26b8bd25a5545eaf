/// <summary>
/// Counterpart of IFacebookEvent that converts to ValnevexEventData instead.
/// </summary>
public interface IValnevexEvent
{
    ValnevexEventData ToValnevexEventData();
}
