/*
 * Create adds the component to a new GameObject, and Setup builds a framed horizontal layout: a
 * square icon, a text column with mass 4 and a right column with mass 2. The right column holds
 * the reward widget when GetReward is not null, then the Collect button. Setup also stores the
 * mission and callback that OnCollect later reads, so it must run before any click.
 */
using System;
using UnityEngine;

/// <summary>
/// A mission in the missions page: icon, title, description, progress and reward; a complete
/// mission has a Collect button that redeems the reward and takes the row away (onEmpty once no
/// mission is left).
/// </summary>
public class WidgetMission : MetroWidget
{
	private Mission _mission;
	private Action _onEmpty;

	public static WidgetMission Create(Mission mission, Action onEmpty)
	{
		GameObject go = new GameObject(typeof(WidgetMission).ToString());
		return go.AddComponent<WidgetMission>().Setup(mission, onEmpty);
	}

	private WidgetMission Setup(Mission mission, Action onEmpty)
	{
		_mission = mission;
		_onEmpty = onEmpty;

		MetroLayout frame = MetroLayout.Create(MetroStyle.FramedLayout, Direction.horizontal);
		frame.SetPadding(0.1f);
		Add(frame);
		frame.Add(MetroIcon.Create(mission.Icon, 0.5f).SetConstraint(MetroConstraint.Square));

		MetroLayout text = MetroLayout.Create(Direction.vertical);
		text.SetMass(4f);
		frame.Add(text);
		text.Add(MetroLabel.Create(mission.Title, MenuSkin.FontMedium).SetAlignment(MetroAlign.Left));
		text.Add(MetroLabel.Create(mission.GetDescription(), MenuSkin.FontSmall).SetAlignment(MetroAlign.Left));
		// Progress and objective are floored separately, so 2.7 of 5 shows as "2/5".
		text.Add(MetroLabel.Create(string.Format("{0}/{1}", Mathf.FloorToInt(mission.Progress), Mathf.FloorToInt(mission.Objective)), MenuSkin.FontSmall).SetAlignment(MetroAlign.Left));

		MetroLayout right = MetroLayout.Create(Direction.vertical);
		right.SetMass(2f);
		frame.Add(right);
		if (mission.GetReward() != null)
		{
			right.Add(WidgetReward.Create(mission.GetReward(), 0.4f));
		}
		if (mission.Completed)
		{
			MetroButton collect = MetroButton.Create(MetroStyle.ButtonPrimary, "txt_missionCollect");
			collect.OnButtonClicked += OnCollect;
			right.Add(collect);
		}
		return this;
	}

	private void OnCollect()
	{
		MissionsManager missions = AutoSingleton<MissionsManager>.Instance;
		missions.Collect(_mission);
		// When no mission remains, only onEmpty runs and this row is not destroyed here.
		if (missions.GetCurrentMissionsCount() == 0)
		{
			_onEmpty();
		}
		else
		{
			Destroy();
		}
	}
}
