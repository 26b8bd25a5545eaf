using System;

/// <summary>
/// An activated special offer: its config and when it started; it lasts Config.Duration seconds.
/// </summary>
public class SpecialOffer
{
	public SpecialOffer(SpecialOfferConfig config, DateTime startTime)
	{
		Config = config;
		StartTime = startTime;
	}

	public SpecialOfferConfig Config { get; private set; }

	public DateTime StartTime { get; private set; }

	public float GetTimeLeft()
	{
		return (float)(StartTime.AddSeconds(Config.Duration) - SpecialOfferHelper.Now).TotalSeconds;
	}

	public bool IsExpired()
	{
		return GetTimeLeft() <= 0f;
	}

	public ProductConfig GetProduct()
	{
		return Databases.ProductDB.GetConfig(Config.ProductId);
	}
}
