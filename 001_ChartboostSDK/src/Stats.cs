/// <summary>
/// Static stats take values 0 to 2, and the dynamic ones take 3 and 4.
/// </summary>
public enum Stats
{
    // Static stats
    maxSpeed,
    acceleration,
    spin,

    // Dynamic stats
    boost, // Amount of boost left
    gas,
};
