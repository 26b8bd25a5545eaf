using System;

public static class DateTimeExtensions
{
	/// <summary>
	/// Milliseconds since the Unix epoch, UTC.
	/// </summary>
	public static long currentTimeMillis()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	}
}
