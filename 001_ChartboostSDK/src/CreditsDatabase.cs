/*
 * Turns the tab-separated credits table into a list of CreditsConfig entries in row order. The
 * list is rebuilt on each ParseConfig call.
 */
using System.Collections.Generic;

/// <summary>
/// The credits table ("SectionType", "EnglishString", "FrenchString"), one line a row, in order.
/// </summary>
public class CreditsDatabase : IDatabase
{
    private List<CreditsConfig> _configs;

    public string GetConfigName()
    {
        return "Credits";
    }

    public void ParseConfig(string config)
    {
        _configs = new List<CreditsConfig>();
        CSVData data = new CSVData(config, '\t');
        for (int i = 0; i < data.Count; ++i)
        {
            // No row is skipped, unlike in the colour table, so blank rows also become entries.
            _configs.Add(new CreditsConfig()
            {
                SectionType = EnumUtil.Parse(data.GetString(i, "SectionType"), CreditsSectionType.invalid),
                EnglishString = data.GetString(i, "EnglishString"),
                FrenchString = data.GetString(i, "FrenchString")
            });
        }
    }

    /// <summary>
    /// Null until ParseConfig has run.
    /// </summary>
    public List<CreditsConfig> GetConfigs()
    {
        return _configs;
    }
}
