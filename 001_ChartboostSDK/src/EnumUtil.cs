using System;

public static class EnumUtil
{
	/// <summary>
	/// The enum value named by the string, or the default when it names none.
	/// </summary>
	public static T Parse<T>(string value, T defaultValue) where T : struct
	{
		T result;
		return !string.IsNullOrEmpty(value) && Enum.TryParse(value, out result) ? result : defaultValue;
	}
}
