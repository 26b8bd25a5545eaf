/*
 * Message popup with an optional title, a wrapped message and a single button. AddButtonTimer can
 * keep the button hidden for a given time. Setup builds the layout and must run first;
 * AddButtonTimer does nothing while _button is null.
 */
using UnityEngine;
using System.Collections;
using System;

public class PopupDelayedMessage : PopupBase
{
    private MetroButton _button;
    public PopupDelayedMessage()
    {
    }

    public PopupDelayedMessage Setup(string title, string message, string btnLabel, Action onBtnClick)
    {
        Setup(0.5f, 3f);

        if (!string.IsNullOrEmpty(title))
        {
            MetroLabel header = MetroLabel.Create(MetroStyle.Title, title);
            header.SetFixedSize(TITLE_FIXED_HEIGHT);
            _content.Add(header);
        }

        // Only the message is localized here, and it is wrapped at 36. An empty message is
        // replaced by a spacer created with 4, matching the label's mass of 4.
        if (!string.IsNullOrEmpty(message))
        {
            string wrapped = message.Localize().Wrap(36);
            MetroLabel content = MetroLabel.Create(new MetroStyleParagraph(Color.white), wrapped);
            content.SetMass(4f);
            _content.Add(content);
        }
        else
        {
            _content.Add(MetroSpacer.Create(4f));
        }

        // An empty label falls back to txt_ok. Clicking pops the popup before running the optional
        // callback.
        _button = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontBig), string.IsNullOrEmpty(btnLabel) ? "txt_ok" : btnLabel);
        _button.SetPadding(2f, 0.2f);
        _button.SetFixedSize(BTN_FIXED_HEIGHT);

        _button.OnButtonClicked += () =>
        {
            AutoSingleton<MetroMenuStack>.Instance.Pop();
            if (onBtnClick != null)
            {
                onBtnClick();
            }
        };
        _content.Add(_button);

        AddStatusBar();

        return this;
    }

    /// <summary>
    /// Deactivates the button and restores it after time seconds. WaitForSeconds counts scaled game
    /// time.
    /// </summary>
    public void AddButtonTimer(float time)
    {
        if (_button != null)
        {
            _button.SetActive(false);
            StartCoroutine(ShowButtonCR(time));
        }
    }

    IEnumerator ShowButtonCR(float time)
    {
        yield return new WaitForSeconds(time);
        _button.SetActive(true);
    }
}
