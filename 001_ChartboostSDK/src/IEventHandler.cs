/// <summary>
/// Single-method contract that receives an AnalyticEvents value through OnEvent.
/// </summary>
public interface IEventHandler
{
    void OnEvent(AnalyticEvents evt);
}
