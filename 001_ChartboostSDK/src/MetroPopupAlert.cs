/*
 * Builds an alert page once through Setup: a dark full-screen mask, then a framed column between
 * two spacers holding the title, the message and a row of buttons, and optionally a close button.
 * The string overloads make the buttons themselves: yellow then red when there are two, red when
 * there is one.
 */
using System;
using UnityEngine;

/// <summary>
/// Popup with a title, a message and one or two buttons whose clicks raise OnActionButton1Clicked
/// and OnActionButton2Clicked (the handlers pop the alert when they mean to close it). It may
/// have a close button, and its message may be wrapped to fit.
/// </summary>
public class MetroPopupAlert : MetroPopupPage
{
	private const int WrapLength = 32;

	public event Action OnActionButton1Clicked;
	public event Action OnActionButton2Clicked;

	public MetroPopupAlert Setup(string title, string message, string button, bool closeButton, bool wrap)
	{
		return Setup(title, message, CreateButton(button, MenuSkin.ColorButtonRed), null, closeButton, wrap);
	}

	public MetroPopupAlert Setup(string title, string message, string button1, string button2, bool closeButton = false)
	{
		// The two-button form always wraps the message.
		return Setup(title, message, CreateButton(button1, MenuSkin.ColorButtonYellow), CreateButton(button2, MenuSkin.ColorButtonRed), closeButton, true);
	}

	public MetroPopupAlert Setup(string title, string message, MetroButton button1, MetroButton button2, bool closeButton, bool wrap = true)
	{
		AddBackground(new MetroBackgroundSolid(MetroSkin.DarkMask));

		MetroLayout main = MetroLayout.Create(Direction.vertical);
		main.SetPadding(0.4f, 0f);
		Add(main);
		// Masses 1, 2 and 1 put the frame between two equal spacers.
		main.Add(MetroSpacer.Create(1f));

		MetroLayout frame = MetroLayout.Create(Direction.vertical);
		frame.SetMass(2f);
		frame.SetPadding(0.1f);
		frame.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9PopupFrame));
		main.Add(frame);
		main.Add(MetroSpacer.Create(1f));

		MetroLabel titleLabel = MetroLabel.Create(MetroStyle.Title, title);
		titleLabel.SetFixedSize(0.8f);
		frame.Add(titleLabel);

		// Only the message is localized here before wrapping; the title is passed on as given.
		string text = message.Localize();
		frame.Add(MetroLabel.Create(new MetroStyleParagraph(Color.white), wrap ? text.Wrap(WrapLength) : text).SetMass(2f));

		MetroLayout buttons = MetroLayout.Create(Direction.horizontal);
		buttons.SetFixedSize(1.2f);
		frame.Add(buttons);
		// The events are read at click time, so handlers added after Setup still run; a null
		// button adds nothing to the row.
		AddActionButton(buttons, button1, () => { if (OnActionButton1Clicked != null) OnActionButton1Clicked(); });
		AddActionButton(buttons, button2, () => { if (OnActionButton2Clicked != null) OnActionButton2Clicked(); });

		if (closeButton)
		{
			AddPopupCloseButton(null);
		}
		return this;
	}

	private static MetroButton CreateButton(string caption, Color color)
	{
		return MetroButton.Create(new MetroStyleMenuButton(color, MenuSkin.FontBig), caption);
	}

	private static void AddActionButton(MetroWidget row, MetroButton button, Action raise)
	{
		if (button != null)
		{
			button.SetPadding(0.1f);
			button.OnButtonClicked += raise;
			row.Add(button);
		}
	}
}
