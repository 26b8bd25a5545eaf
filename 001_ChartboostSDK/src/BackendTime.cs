using System;

/// <summary>
/// The server's clock: the device clock corrected by the offset seen in the last server answer.
/// </summary>
public class BackendTime : DontDestroyAutoSingleton<BackendTime>
{
	private TimeSpan _delta = TimeSpan.Zero;
	private bool _isVerified;

	public DateTime GetUtcTime()
	{
		return DateTime.UtcNow + _delta;
	}

	/// <summary>
	/// True once a server answer has given the time, while the server answers: offline, the device clock
	/// the time rests on may have been changed by the player.
	/// </summary>
	public bool IsVerified()
	{
		return _isVerified && BackendApiClient.Instance.IsOnline();
	}

	public TimeSpan SetServerTime(long serverTimeMs)
	{
		_delta = DateTimeOffset.FromUnixTimeMilliseconds(serverTimeMs).UtcDateTime - DateTime.UtcNow;
		_isVerified = true;
		return _delta;
	}
}
