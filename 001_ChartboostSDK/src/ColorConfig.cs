/*
 * Settings for one paint colour, read from the colour table. ColorDatabase.GetConfig returns the
 * static Invalid value, with Rarity -1, for an id it lacks.
 */
using System.Collections.Generic;
using UnityEngine;

public struct ColorConfig
{
    public int Rarity;
    public Color32 Color;
    /// <summary>
    /// Localisation key of the colour's name.
    /// </summary>
    public string ColorString;
    public List<Color32> ComplementaryColors;

    /// <summary>
    /// A white, empty entry whose Rarity of -1 lets callers tell a lookup miss from a real colour.
    /// </summary>
    public static ColorConfig Invalid = new ColorConfig()
    {
        Rarity = -1,
        Color = new Color32(255, 255, 255, 255),
        ColorString = string.Empty,
        ComplementaryColors = new List<Color32>()
    };
}
