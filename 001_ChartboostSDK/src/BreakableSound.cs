/// <summary>
/// Eleven breakable sound kinds, none at 0 through snow at 10.
/// </summary>
public enum BreakableSound
{
    none,
    busStation,
    cone,
    glass,
    metal,
    plastic,
    wood,
    drum,
    post,
    tire,
    snow
}
