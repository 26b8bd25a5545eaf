/*
 * Value that describes which cars a car-based mission targets, either by body category or by
 * color. It supports JSON round-tripping, matching against a CarProfile, localized description
 * text, and random creation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public struct MissionCarParam
{
    public BodyCategory Category;
    public string Color;

    public MissionCarParam(BodyCategory category, string color)
    {
        Category = category;
        Color = color;
    }

    public static MissionCarParam FromJson(Hashtable data)
    {
        MissionCarParam param;
        // A missing or unparsable category falls back to BodyCategory.invalid.
        param.Category = EnumUtil.Parse<BodyCategory>(JsonUtil.ExtractString(data, "Category"), BodyCategory.invalid);
        param.Color = JsonUtil.ExtractString(data, "Color");
        return param;
    }

    public Hashtable ToJson()
    {
        Hashtable data = new Hashtable();
        data["Category"] = Category.ToString();
        data["Color"] = Color;
        return data;
    }

    /// <summary>
    /// Returns true whenever Category equals the car's body category. Otherwise it returns whether
    /// the car's primary color equals the color config looked up from Color.
    /// </summary>
    public bool IsMatching(CarProfile car) {
        var bodyConfig = car.GetBodyConfig();
        if (Category != bodyConfig.Category) {
            var colorConfig = Databases.ColorDB.GetConfig(this.Color);
            return car.GetPrimaryColor().Equals(colorConfig.Color);
        } else {
            return true;
        }
    }

    private string GetDescription()
    {
        // Category takes priority over Color, and with neither set the description is empty.
        if (Category != BodyCategory.invalid) {
            return BodyDatabase.GetBodyCategoryString(Category).Localize();
        } else if (!string.IsNullOrEmpty(Color)) {
            var colorConfig = Databases.ColorDB.GetConfig(this.Color);
            return string.Format("<color=\"{0}\">{1}</color>", ColorUtil.ToHex(colorConfig.Color), colorConfig.ColorString.Localize());
        } else {
            return string.Empty;
        }
    }

    public string GetFullDescription(string singularText, string plurialText, float objective)
    {
        if (objective > 1) {
            return string.Format(plurialText.Localize(), objective, GetDescription());
        } else {
            var desc = GetDescription();
            // Prepends a space only to a non-empty description, so the singular text gets no stray
            // space when no target is set.
            return string.Format(singularText.Localize(), (string.IsNullOrEmpty(desc) ? string.Empty : " ") + desc);
        }
    }

    public static MissionCarParam GetRandomMissionCarParam()
    {
        BodyCategory category = BodyCategory.invalid;
        string color = string.Empty;

        // Random.Range with int bounds excludes the upper bound, so this yields 0 or 1. Only one
        // of category or color gets set, and the other stays invalid or empty.
        var randomField = Random.Range(0, 2);
        switch(randomField) {
            case 0:
                var categories = Databases.BodyDB.GetCategories();
                if (categories.Count > 0) {
                    category = categories[Random.Range(0, categories.Count)];
                }
            break;
            case 1:
                var colorIds = new List<string>(Databases.ColorDB.GetAllConfigs().Keys);
                if (colorIds.Count > 0) {
                    color = colorIds[Random.Range(0, colorIds.Count)];
                }
            break;
        }

        return new MissionCarParam(category, color);
    }
}
