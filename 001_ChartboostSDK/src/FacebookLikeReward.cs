using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The "like us" action of a button: goes through Facebook, then grants the like rewards once per
/// profile and calls onDone.
/// </summary>
public class FacebookLikeReward : MonoBehaviour
{
	private List<Reward> _rewards;
	private Action _onDone;

	public void Setup(List<Reward> rewards, Action onDone)
	{
		_rewards = rewards;
		_onDone = onDone;
	}

	public void LikePRT()
	{
		FB.Login(OnLiked);
	}

	private void OnLiked(bool liked)
	{
		if (!liked)
		{
			return;
		}
		PlayerProfile profile = AutoSingleton<GameStateLocalManager>.Instance.State.Profile;
		if (_rewards != null && _rewards.Count > 0 && !profile.IsFacebookLikeRewardCollected)
		{
			profile.ExecuteTxn(() =>
			{
				profile.IsFacebookLikeRewardCollected = true;
				RewardHelper.Redeem(_rewards, profile);
			});
			PopupReward popup = MetroMenuPage.Create<PopupReward>().Setup("txt_popupMailProductRewardTitle", "txt_popupMailProductRewardMsg", _rewards,
				() => AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup));
			AutoSingleton<MetroMenuStack>.Instance.Push(popup, MetroAnimation.popup);
		}
		if (_onDone != null)
		{
			_onDone();
		}
	}
}
