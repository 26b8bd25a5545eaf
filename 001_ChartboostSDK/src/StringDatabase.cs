/*
 * Parses the tab-separated "Strings" table into a dictionary keyed by Key and returns a key's
 * English or French text.
 */
using System.Collections.Generic;

/// <summary>
/// The string table ("Key", "EnglishString", "FrenchString") that Localize reads.
/// </summary>
public class StringDatabase : IDatabase
{
    private Dictionary<string, StringConfig> _strings;

    public string GetConfigName()
    {
        return "Strings";
    }

    public void ParseConfig(string config)
    {
        _strings = new Dictionary<string, StringConfig>();

        CSVData data = new CSVData(config, '\t');
        for (int i = 0; i < data.Count; ++i)
        {
            string key = data.GetString(i, "Key");
            if (!string.IsNullOrEmpty(key))
            {
                // Indexer assignment means a repeated Key overwrites the earlier row instead of
                // throwing; the two characters backslash and n in a cell become a real line break.
                _strings[key] = new StringConfig()
                {
                    Key = key,
                    EnglishString = data.GetString(i, "EnglishString").Replace("\\n", "\n"),
                    FrenchString = data.GetString(i, "FrenchString").Replace("\\n", "\n")
                };
            }
        }
    }

    /// <summary>
    /// Null when the key is not in the table.
    /// </summary>
    public string GetString(string key, Language language)
    {
        StringConfig config;
        // A null key is checked first because Dictionary.TryGetValue throws on a null key.
        if (key == null || !_strings.TryGetValue(key, out config))
        {
            return null;
        }
        // Any language other than French gets the English text.
        return language == Language.french ? config.FrenchString : config.EnglishString;
    }
}
