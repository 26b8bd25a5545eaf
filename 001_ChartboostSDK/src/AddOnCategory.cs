/// <summary>
/// Six add-on slots, wheel at 0 through decal at 5, with invalid last at 6.
/// </summary>
public enum AddOnCategory
{
    wheel,
    boostFX,
    trailFX,
    spoiler,
    engine,
    decal,
    invalid,
}
