/*
 * Wraps PlayerPrefs. GetString returns the default only when the key is absent, and Save writes
 * pending changes to disk.
 */
using UnityEngine;

/// <summary>
/// Device-persisted strings, over PlayerPrefs.
/// </summary>
public static class Preference
{
	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : defaultValue;
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
