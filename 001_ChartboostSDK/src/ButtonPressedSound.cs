/// <summary>
/// Press sound choice: none at 0, the enum's default, or def at 1.
/// </summary>
public enum ButtonPressedSound
{
    none,
    def,
}
