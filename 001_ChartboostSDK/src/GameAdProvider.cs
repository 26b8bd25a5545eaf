using ChartboostSDK;

/// <summary>
/// Shows ads by placement: the offer wall through Tapjoy, rewarded videos through Supersonic, else
/// Chartboost. A video seen to the end raises AdEvents for its placement.
/// </summary>
public class GameAdProvider : DontDestroyAutoSingleton<GameAdProvider>
{
	protected override void OnEnable()
	{
		base.OnEnable();
		Supersonic.onRewardedVideoAdRewardedEvent += OnVideoRewarded;
		Chartboost.didCompleteRewardedVideo += OnChartboostVideoCompleted;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Supersonic.onRewardedVideoAdRewardedEvent -= OnVideoRewarded;
		Chartboost.didCompleteRewardedVideo -= OnChartboostVideoCompleted;
	}

	public bool IsIncentivizedVideoEnabled()
	{
		return Supersonic.isRewardedVideoAvailable() || Chartboost.hasRewardedVideo(PlacementId.ShopPlacement.ToString());
	}

	public void ShowPlacement(PlacementId placementId)
	{
		if (placementId == PlacementId.OfferwallPlacement)
		{
			AutoSingleton<GameTapjoyManager>.Instance.ShowOfferwall(placementId.ToString());
		}
		else if (Supersonic.isRewardedVideoAvailable())
		{
			Supersonic.showRewardedVideo(placementId.ToString());
		}
		else
		{
			Chartboost.showRewardedVideo(placementId.ToString());
		}
	}

	private void OnChartboostVideoCompleted(string location, int reward)
	{
		OnVideoRewarded(location);
	}

	private void OnVideoRewarded(string placement)
	{
		AdEvents.OnVideoFullyViewed(EnumUtil.Parse(placement, PlacementId.Undefined));
	}
}
