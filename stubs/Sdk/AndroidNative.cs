// Stand-in for the Android share sheet: records and prints what is shared.
using System;

public static class AndroidNative
{
	public static string LastSharedText { get; private set; }
	public static string LastSharedPath { get; private set; }

	public static void Share(string text, string path = null)
	{
		LastSharedText = text;
		LastSharedPath = path;
		Console.WriteLine("[share] " + text + (path != null ? " (" + path + ")" : ""));
	}
}
