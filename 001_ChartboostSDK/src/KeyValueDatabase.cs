using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Named settings stored as text ("Key", "Value") and converted to the type the caller asks for.
/// </summary>
public class KeyValueDatabase : IDatabase
{
    private Dictionary<string, string> _values;

    public string GetConfigName()
    {
        return "KeyValues";
    }

    public void ParseConfig(string config)
    {
        _values = new Dictionary<string, string>();

        CSVData data = new CSVData(config, '\t');
        for (int i = 0; i < data.Count; ++i)
        {
            string key = data.GetString(i, "Key");
            if (!string.IsNullOrEmpty(key))
            {
                _values[key] = data.GetString(i, "Value");
            }
        }
    }

    /// <summary>
    /// A key missing from the table gives the default.
    /// </summary>
    public T Get<T>(KeyValues key, T defaultValue)
    {
        string value;
        if (_values.TryGetValue(key.ToString(), out value))
        {
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
        return defaultValue;
    }
}
