using System;
using System.Globalization;

/// <summary>
/// Saved as UTC milliseconds since 1970; ISO 8601 text is read too. Expiration listeners are called
/// once the date has passed, on the frame after.
/// </summary>
public class DateTimeDataNode : ValueDataNode<DateTimeDataNode, DateTime>
{
	private static readonly long EpochTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

	private Action<DateTimeDataNode> _expirationListeners;

	public DateTimeDataNode() : this(DateTime.MinValue)
	{
	}

	public DateTimeDataNode(DateTime value, bool logWarnings = true) : base(value, logWarnings)
	{
	}

	public override object ToJsonData()
	{
		return (Value.Ticks - EpochTicks) / TimeSpan.TicksPerMillisecond;
	}

	public override void ApplyJsonData(object data)
	{
		string text = data as string;
		Value = text != null
			? DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal)
			: new DateTime(EpochTicks + Convert.ToInt64(data, CultureInfo.InvariantCulture) * TimeSpan.TicksPerMillisecond, DateTimeKind.Utc);
	}

	public void AddExpirationListener(Action<DateTimeDataNode> listener)
	{
		_expirationListeners += listener;
		AutoSingleton<DataNode.ExpirationClock>.Instance.Watch(this);
	}

	public void RemoveExpirationListener(Action<DateTimeDataNode> listener)
	{
		_expirationListeners -= listener;
	}

	/// <summary>
	/// False while the date is still to come.
	/// </summary>
	internal bool CheckExpiration(DateTime utcNow)
	{
		if (utcNow < Value)
		{
			return false;
		}
		if (_expirationListeners != null)
		{
			_expirationListeners(this);
		}
		return true;
	}
}
