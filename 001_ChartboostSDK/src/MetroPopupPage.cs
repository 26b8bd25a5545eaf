using System;
using UnityEngine;

/// <summary>
/// Page shown over the others, with no background of its own; its close button (also Escape)
/// pops it and raises OnCloseButtonClicked.
/// </summary>
public class MetroPopupPage : MetroMenuPage
{
	protected MetroButton _buttonClose;

	public event Action OnCloseButtonClicked;

	internal override void Init()
	{
		FitScreen();
	}

	public void AddPopupCloseButton()
	{
		AddPopupCloseButton(null);
	}

	/// <summary>
	/// Puts a square close button in the top right corner of the page.
	/// </summary>
	public virtual void AddPopupCloseButton(Action callback)
	{
		if (callback != null)
		{
			OnCloseButtonClicked += callback;
		}
		MetroLayout column = MetroLayout.Create(Direction.vertical);
		MetroLayout row = MetroLayout.Create(Direction.horizontal);
		row.SetFixedSize(1f);
		row.Add(MetroSpacer.Create());
		column.Add(row);
		column.Add(MetroSpacer.Create());

		_buttonClose = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontDefault));
		_buttonClose.SetConstraint(MetroConstraint.Square);
		_buttonClose.SetFixedSize(1f);
		_buttonClose.Add(MetroIcon.Create(MenuSpriteID.ICONCLOSE, 1f));
		_buttonClose.AddSpecialKey(KeyCode.Escape);
		_buttonClose.OnButtonClicked += OnCloseButton;
		row.Add(_buttonClose);
		Add(column);
	}

	/// <summary>
	/// Pops this popup if it is still on top (an action button may have popped it already), then
	/// raises OnCloseButtonClicked.
	/// </summary>
	public void OnCloseButton()
	{
		if (AutoSingleton<MetroMenuStack>.Instance.Peek() == this)
		{
			AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
		}
		if (OnCloseButtonClicked != null)
		{
			OnCloseButtonClicked();
		}
	}
}
