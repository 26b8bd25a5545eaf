/// <summary>
/// Release sound choices: none at 0, then def, back, fuse, and play at 4.
/// </summary>
public enum ButtonReleasedSound
{
    none,
    def,
    back,
    fuse,
    play,
}
