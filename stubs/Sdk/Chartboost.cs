// Stand-in for the Chartboost ads SDK: a rewarded video is always ready and is reported fully viewed.
using System;

namespace ChartboostSDK
{
	public static class Chartboost
	{
		public static event Action<string, int> didCompleteRewardedVideo;
		public static event Action<string> didDismissRewardedVideo;

		public static bool hasRewardedVideo(string location)
		{
			return true;
		}

		public static void showRewardedVideo(string location)
		{
			if (didCompleteRewardedVideo != null)
			{
				didCompleteRewardedVideo(location, 0);
			}
			if (didDismissRewardedVideo != null)
			{
				didDismissRewardedVideo(location);
			}
		}
	}
}
