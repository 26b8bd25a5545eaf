/*
 * Builds a lookup from colour id to ColorConfig out of a tab-separated table. ParseConfig must run
 * before GetAllConfigs or GetConfig, since both read the dictionary it creates. Each row's Color
 * goes through ColorUtil.FromHex, and its ComplementaryColors cell is read as a JSON array of hex
 * strings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Car paint colours by id: Rarity, Color and ComplementaryColors (hex, the latter a JSON array).
/// </summary>
public class ColorDatabase : IDatabase
{
    private Dictionary<string, ColorConfig> _colorConfigs;

    public string GetConfigName()
    {
        return "Colors";
    }

    public void ParseConfig(string config)
    {
        // A new dictionary on each call, so ids from an earlier parse do not carry over.
        _colorConfigs = new Dictionary<string, ColorConfig>();

        CSVData data = new CSVData(config, '\t');
        for (int i = 0; i < data.Count; ++i)
        {
            string colorID = data.GetString(i, "ColorID");
            // Rows with an empty ColorID are skipped.
            if (!string.IsNullOrEmpty(colorID))
            {
                ColorConfig colorConfig = new ColorConfig()
                {
                    Rarity = data.GetInt(i, "Rarity"),
                    Color = ColorUtil.FromHex(data.GetString(i, "Color")),
                    ColorString = data.GetString(i, "ColorString"),
                    ComplementaryColors = new List<Color32>()
                };

                ArrayList complementary = data.GetString(i, "ComplementaryColors").arrayListFromJson();
                // When the cell yields no array, the colour keeps an empty complementary list.
                if (complementary != null)
                {
                    foreach (object hex in complementary)
                    {
                        colorConfig.ComplementaryColors.Add(ColorUtil.FromHex(hex as string));
                    }
                }

                // Assigning by index rather than Add lets a repeated id replace the earlier row
                // instead of throwing.
                _colorConfigs[colorID] = colorConfig;
            }
        }
    }

    public Dictionary<string, ColorConfig> GetAllConfigs()
    {
        return _colorConfigs;
    }

    public ColorConfig GetConfig(string id)
    {
        ColorConfig colorConfig;
        // The null check comes first because Dictionary.TryGetValue throws on a null key.
        if (id != null && _colorConfigs.TryGetValue(id, out colorConfig))
        {
            return colorConfig;
        }
        return ColorConfig.Invalid;
    }
}
