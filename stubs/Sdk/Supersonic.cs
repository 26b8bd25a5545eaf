// Stand-in for the Supersonic ads SDK: a rewarded video is always available and is reported fully viewed.
using System;

public static class Supersonic
{
	public static event Action<string> onRewardedVideoAdRewardedEvent;
	public static event Action onRewardedVideoAdClosedEvent;

	public static bool isRewardedVideoAvailable()
	{
		return true;
	}

	public static void showRewardedVideo(string placement)
	{
		if (onRewardedVideoAdRewardedEvent != null)
		{
			onRewardedVideoAdRewardedEvent(placement);
		}
		if (onRewardedVideoAdClosedEvent != null)
		{
			onRewardedVideoAdClosedEvent();
		}
	}
}
