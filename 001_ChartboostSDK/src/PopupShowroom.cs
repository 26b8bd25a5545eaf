using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Offers to show a max-level car off in the museum for the showroom rewards. OK shows it off and
/// redeems them; either way the popup closes and the show-off action runs.
/// </summary>
public class PopupShowroom : PopupBase
{
	private CarProfile _car;
	private Action _onDone;

	public PopupShowroom Setup(CarProfile car)
	{
		_car = car;
		Setup(0.5f, 1f);
		_content.Add(MetroLabel.Create(MetroStyle.Title, "txt_navigationMuseum").SetFixedSize(TITLE_FIXED_HEIGHT));
		MetroIcon icon = WidgetIconCar.Create(car, true, 1f);
		_content.Add(icon != null ? icon.SetMass(2f) : MetroSpacer.Create(2f));
		_content.Add(MetroLabel.Create(MetroStyle.Paragraph, "txt_tutorialShowroomMsg"));

		List<Reward> rewards = AutoSingleton<CarManager>.Instance.GetShowroomRewards(car);
		MetroLayout rewardRow = MetroLayout.Create(Direction.horizontal);
		foreach (Reward reward in rewards)
		{
			if (reward.ContainsLoot())
			{
				rewardRow.Add(MetroWidgetInventory.Create(reward.Loot, 0.5f, Direction.horizontal, true));
			}
		}
		_content.Add(rewardRow);

		MetroButton ok = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonBlue, MenuSkin.FontBig), "txt_ok");
		ok.SetFixedSize(BTN_FIXED_HEIGHT);
		ok.OnButtonClicked += () =>
		{
			GameStateLocal state = AutoSingleton<GameStateLocalManager>.Instance.State;
			state.ExecuteTxn(() =>
			{
				if (AutoSingleton<CarManager>.Instance.ShowOffCar(_car))
				{
					RewardHelper.Redeem(rewards, state.Profile);
				}
			}, "showOffCar");
			OnCloseButton();
		};
		_content.Add(ok);
		AddStatusBar();
		AddPopupCloseButton(() => { if (_onDone != null) _onDone(); });
		return this;
	}

	public void SetShowOffCarAction(Action onDone)
	{
		_onDone = onDone;
	}
}
