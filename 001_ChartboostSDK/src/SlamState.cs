/// <summary>
/// Slam transition signal with two states: start at 0 and stop at 1.
/// </summary>
public enum SlamState
{
    start,
    stop,
}
