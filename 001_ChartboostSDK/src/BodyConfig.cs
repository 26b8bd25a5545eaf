/*
 * Holds one body's parsed stats: identity, rank, economy and level fields, mass, five stat ranges
 * as two-element arrays with the minimum at index 0 and the maximum at index 1, an evolution ID,
 * colored part names, and nested add-on boost and transmission rules.
 */
using System.Collections.Generic;

public struct BodyConfig
{
    public string BodyID;
    public BodyCategory Category;

    public int Rank;
    public int Rarity;
    public int BaseValue;
    public int MaxLevel;
    public int MinPlayerLevel;
    public bool RandomAccessAllowed;

    public float Mass;
    public float[] TopSpeed;
    public float[] Acceleration;
    public float[] Spin;
    public float[] BoostEfficiency;
    public float[] Gas;

    public string EvolutionID;

    public List<string> ColoredParts;

    public AddOnsRarityBoosts AddOnsRarityBoosts;

    public TransmittedCharacteristics TransmittedCharacteristics;

    /// <summary>
    /// Lookups that miss return this value. It has -1 numbers, the invalid category, unit mass and
    /// 0-to-1 stat ranges, and its nested structs use their own invalid values, so no list is null.
    /// </summary>
    public static BodyConfig Invalid = new BodyConfig()
    { 
        BodyID = "Invalid",
        Category = BodyCategory.invalid,
        Rank = -1,
        Rarity = -1,
        BaseValue = -1,
        MaxLevel = -1,
        MinPlayerLevel = -1,
        Mass = 1f,
        TopSpeed = new float[2] { 0f, 1f },
        Acceleration = new float[2] { 0f, 1f },
        Spin = new float[2] { 0f, 1f },
        BoostEfficiency = new float[2] { 0f, 1f },
        Gas = new float[2] { 0f, 1f },
        EvolutionID = "Invalid",
        ColoredParts = new List<string>(),
        AddOnsRarityBoosts = global::AddOnsRarityBoosts.Invalid,
        TransmittedCharacteristics = global::TransmittedCharacteristics.Invalid
    };
    /// <summary>
    /// Builds a text key by prefixing the ID; for example, BodyID "x" gives "txt_carx".
    /// </summary>
    public string DisplayName { get { return "txt_car" + BodyID; } }
}
