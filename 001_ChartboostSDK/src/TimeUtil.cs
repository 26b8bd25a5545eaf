using System;
using System.Collections.Generic;

public static class TimeUtil
{
	/// <summary>
	/// A race clock: "m:ss", or "m:ss.cc" with hundredths.
	/// </summary>
	public static string FormatRacing(float seconds, bool hundredths = false)
	{
		TimeSpan t = TimeSpan.FromSeconds(Math.Max(0f, seconds));
		string s = (int)t.TotalMinutes + ":" + t.Seconds.ToString("00");
		return hundredths ? s + "." + (t.Milliseconds / 10).ToString("00") : s;
	}

	/// <summary>
	/// The largest units of the time left, e.g. "2d 5h", "1h 05m", "4m 12s", "12s".
	/// </summary>
	public static string FormatTimeLeft(float seconds, int units)
	{
		TimeSpan t = TimeSpan.FromSeconds(Math.Max(0f, Math.Ceiling(seconds)));
		var parts = new List<string>();
		int[] values = { (int)t.TotalDays, t.Hours, t.Minutes, t.Seconds };
		string[] names = { "d", "h", "m", "s" };
		for (int i = 0; i < values.Length && parts.Count < units; ++i)
		{
			if (parts.Count > 0 || values[i] > 0 || i == values.Length - 1)
			{
				parts.Add((parts.Count > 0 ? values[i].ToString("00") : values[i].ToString()) + names[i]);
			}
		}
		return string.Join(" ", parts);
	}

	public static string FormatEventTimeLeft(float seconds)
	{
		return FormatTimeLeft(seconds, 2);
	}
}
