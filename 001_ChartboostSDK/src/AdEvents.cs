using System;

/// <summary>
/// Ad results: a video seen to the end, and the reward it earns for its placement.
/// </summary>
public static class AdEvents
{
	public static event Action<PlacementId> VideoFullyViewedEvent;
	public static event Action<PlacementId> SendAdRewardEvent;

	public static void OnVideoFullyViewed(PlacementId placementId)
	{
		if (VideoFullyViewedEvent != null)
		{
			VideoFullyViewedEvent(placementId);
		}
		if (SendAdRewardEvent != null)
		{
			SendAdRewardEvent(placementId);
		}
	}
}
