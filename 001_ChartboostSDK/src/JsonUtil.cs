/*
 * Extension helpers that read typed values from parsed JSON hashtables. Each Extract* call goes
 * through Extract, which gives null for a null table or an absent key. The typed readers then
 * convert with the invariant culture and fall back to the caller's default on null or a failed
 * conversion. Warnings are logged only when warn is true.
 */
using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// Reads typed values out of MiniJSON data; a missing or unconvertible value gives the default
/// (with a warning when asked for).
/// </summary>
public static class JsonUtil
{
	public static string ExtractString(this Hashtable data, string key, string defaultValue = null, bool warn = false)
	{
		object value = Extract(data, key, warn);
		// Any non-null value is turned into text, so a number 5 yields "5" rather than the
		// default.
		return value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : defaultValue;
	}

	public static int ExtractInt(this Hashtable data, string key, int defaultValue = 0, bool warn = false)
	{
		return ToInt(Extract(data, key, warn), defaultValue, warn);
	}

	public static float ExtractFloat(this Hashtable data, string key, float defaultValue = 0f, bool warn = false)
	{
		return ToFloat(Extract(data, key, warn), defaultValue, warn);
	}

	public static bool ExtractBool(this Hashtable data, string key, bool defaultValue = false, bool warn = false)
	{
		object value = Extract(data, key, warn);
		bool result;
		if (value is bool)
		{
			return (bool)value;
		}
		if (value is string && bool.TryParse((string)value, out result))
		{
			return result;
		}
		// Other values count as true when nonzero, so 0.0 gives false and 2 gives true. A string
		// such as "yes" fails in ToFloat and so returns the default.
		return value != null ? ToFloat(value, defaultValue ? 1f : 0f, warn) != 0f : defaultValue;
	}

	public static ArrayList ExtractArrayList(this Hashtable data, string key, ArrayList defaultValue = null, bool warn = false)
	{
		// A key that holds some other type also gives the default, with no warning.
		return Extract(data, key, warn) as ArrayList ?? defaultValue;
	}

	public static Hashtable ExtractHashtable(this Hashtable data, string key, Hashtable defaultValue = null, bool warn = false)
	{
		return Extract(data, key, warn) as Hashtable ?? defaultValue;
	}

	public static float ToFloat(object value, float defaultValue = 0f, bool warn = false)
	{
		try
		{
			return value != null ? Convert.ToSingle(value, CultureInfo.InvariantCulture) : defaultValue;
		}
		catch (Exception)
		{
			Warn(warn, "not a number: " + value);
			return defaultValue;
		}
	}

	public static int ToInt(object value, int defaultValue = 0, bool warn = false)
	{
		try
		{
			// Going through double lets "3.7" parse, and the cast then truncates toward zero: 3.7
			// becomes 3 and -3.7 becomes -3.
			return value != null ? (int)Convert.ToDouble(value, CultureInfo.InvariantCulture) : defaultValue;
		}
		catch (Exception)
		{
			Warn(warn, "not a number: " + value);
			return defaultValue;
		}
	}

	private static object Extract(Hashtable data, string key, bool warn)
	{
		if (data == null || !data.ContainsKey(key))
		{
			Warn(warn, "missing key " + key);
			return null;
		}
		return data[key];
	}

	private static void Warn(bool warn, string message)
	{
		if (warn)
		{
			SilentDebug.LogWarning("JsonUtil: " + message);
		}
	}
}
