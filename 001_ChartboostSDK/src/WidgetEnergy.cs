/*
 * Shows one loot item as an icon beside a meter with the text "amount/max". Update reads the
 * inventory every frame. The label is rewritten and the layout refreshed only when the amount or
 * the maximum changes. The fill's width follows amount / max.
 */
using System;
using UnityEngine;

/// <summary>
/// The gas gauge: the loot icon and "amount/max" over a bar filled by amount / max, kept up to
/// date as the gas comes back; a click runs the click action.
/// </summary>
public class WidgetEnergy : MetroButton
{
	private string _lootId;
	private MetroLabel _label;
	private MetroSpacer _bar;
	private MetroSpacer _fill;
	/// <summary>
	/// Starting at −1 makes the first UpdateAmount see a change, so it writes the label and lays
	/// out the widget.
	/// </summary>
	private int _amount = -1;
	private int _max;

	public static WidgetEnergy Create(LootItem lootItem)
	{
		WidgetEnergy widget = new GameObject(typeof(WidgetEnergy).ToString()).AddComponent<WidgetEnergy>();
		widget._lootId = lootItem.Id;
		MetroLayout row = MetroLayout.Create(Direction.horizontal);
		widget.Add(row);
		MetroIcon icon = MetroIcon.Create(LootItemVisual.Create(lootItem, 1f).gameObject);
		icon.SetConstraint(MetroConstraint.Square);
		row.Add(icon);
		widget._bar = MetroSpacer.Create(3f);
		widget._bar.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9MeterBackground));
		row.Add(widget._bar);
		widget._fill = MetroSpacer.Create();
		widget._fill.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9MeterGas));
		widget._bar.Add(widget._fill);
		widget._label = MetroLabel.Create(string.Empty, MenuSkin.FontSmall);
		widget._bar.Add(widget._label);
		widget.UpdateAmount();
		return widget;
	}

	public void SetClickAction(Action action)
	{
		// += adds a handler, so calling this again adds another action instead of replacing the
		// first.
		OnButtonClicked += action;
	}

	private void Update()
	{
		UpdateAmount();
	}

	private void UpdateAmount()
	{
		LootInventory inventory = AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory;
		int amount = inventory.GetAmount(_lootId);
		// An item that has no variable entry uses its own amount as the maximum, so its bar shows
		// full.
		int max = inventory.VariableInventory.ContainsKey(_lootId) ? inventory.VariableInventory[_lootId].MaxValue : amount;
		if (amount != _amount || max != _max)
		{
			_amount = amount;
			_max = max;
			_label.SetText(amount + "/" + max);
			Reflow();
		}
	}

	protected override void LayoutChilds(Rect inner)
	{
		base.LayoutChilds(inner);
		Rect bar = _bar.Zone;
		// The fill is placed around the bar's centre and given amount / max of its width. A max of
		// 0 leaves it empty. For example, a bar 120 wide at 3 of 4 gets a fill 90 wide.
		_fill.Layout(new Rect(-bar.width / 2f, -bar.height / 2f, bar.width * Mathf.Clamp01(_max > 0 ? (float)_amount / _max : 0f), bar.height));
	}
}
