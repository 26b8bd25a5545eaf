/*
 * Shows a timed extra-balls offer. Setup stores the countdown, wires the caller's purchase action
 * to the button tap, and shows a label with the ball count next to the price. Update counts the
 * time down every frame and rewrites the seconds label.
 */
using System;
using UnityEngine;

/// <summary>
/// The extra-balls offer over the pachinko board: a button "+N balls" with its price and the
/// seconds left. Deactivate stops it taking taps.
/// </summary>
public class WidgetPachinkoExtraBalls : MetroWidget
{
	private MetroButton _button;
	private MetroLabel _timeLabel;
	private float _timeLeft;

	public static WidgetPachinkoExtraBalls Create(int extra, LootItemAmount price, float time, Action purchase)
	{
		GameObject go = new GameObject(typeof(WidgetPachinkoExtraBalls).ToString());
		return go.AddComponent<WidgetPachinkoExtraBalls>().Setup(extra, price, time, purchase);
	}

	private WidgetPachinkoExtraBalls Setup(int extra, LootItemAmount price, float time, Action purchase)
	{
		_timeLeft = time;
		MetroLayout layout = MetroLayout.Create(Direction.vertical);
		Add(layout);
		layout.Add(MetroSpacer.Create(5f));

		_button = MetroButton.Create(MetroStyle.PachinkoExtraBalls);
		_button.OnButtonClicked += purchase;
		_button.SetPadding(1f, 0f);
		layout.Add(_button);
		MetroLayout row = MetroLayout.Create(Direction.horizontal);
		_button.Add(row);
		MetroLabel label = MetroLabel.Create(MetroStyle.PachinkoExtraBalls, string.Empty);
		label.SetText("txt_pachinkoExtraBalls", extra);
		label.SetMass(2f);
		row.Add(label);
		row.Add(MetroWidgetInventory.Create(price, 0.5f, Direction.horizontal, false));

		// CeilToInt rounds up, so 4.2 seconds shows as 5, and the label reads 0 only once the time
		// has fully run out.
		_timeLabel = MetroLabel.Create(MetroStyle.PachinkoExtraBalls, Mathf.CeilToInt(time).ToString());
		layout.Add(_timeLabel);
		layout.Add(MetroSpacer.Create(1f));
		return this;
	}

	public void Deactivate()
	{
		// Only the button stops taking taps; Update keeps counting the label down.
		_button.enabled = false;
	}

	private void Update()
	{
		// Time.deltaTime follows the time scale, so the countdown slows or stops with it. Max
		// keeps the value from going below zero.
		_timeLeft = Mathf.Max(0f, _timeLeft - Time.deltaTime);
		_timeLabel.SetText(Mathf.CeilToInt(_timeLeft).ToString());
	}
}
