/// <summary>
/// Sound choice for the XP level up: none at 0 or def at 1.
/// </summary>
public enum WidgetXPLevelUpSound
{
    none,
    def,
}
