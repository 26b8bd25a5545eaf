/// <summary>
/// Sound choice for the XP fill: none at 0 or def at 1.
/// </summary>
public enum WidgetXPFillSound
{
    none,
    def,
}
