/// <summary>
/// Four attachment sides: top at 0, then bottom, left, and right at 3.
/// </summary>
public enum Attach
{
    top,
    bottom,
    left,
    right
}
