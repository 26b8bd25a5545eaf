/*
 * Interstitial popup with a title, a wrapped message, an optional icon, a wrapped sub-message and
 * one button. Unlike the other popups here, its button does not pop the page; it only runs the
 * optional callback.
 */
using UnityEngine;
using System;

public class PopupInterstitial : PopupBase
{
    public PopupInterstitial()
    {
    }

    public PopupInterstitial Setup(string title, string message, string subMessage, string iconName, float iconScale, string buttonLabel, System.Action onButtonClicked)
    {
        Setup(0.5f, 0.2f);

        // TITLE
        MetroLabel titleLabel = MetroLabel.Create(MetroStyle.Title, title);
        titleLabel.SetFixedSize(TITLE_FIXED_HEIGHT);
        _content.Add(titleLabel);

        // SUBTITLE
        string localized = message.Localize();
        string wrapped = localized.Wrap(36);
        MetroLabel subTitleLabel = MetroLabel.Create(wrapped);
        subTitleLabel.SetMass(2f);
        _content.Add(subTitleLabel);

        // ICON
        if (!string.IsNullOrEmpty(iconName))
        {
            MetroIcon icon = MetroIcon.Create(iconName, iconScale);
            icon.SetMass(3f);
            _content.Add(icon);
        }

        localized = subMessage.Localize();
        wrapped = localized.Wrap(36);
        MetroLabel subMessageLabel = MetroLabel.Create(wrapped);
        subMessageLabel.SetMass(2f);
        _content.Add(subMessageLabel);

        MetroButton dismiss = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontBig), string.IsNullOrEmpty(buttonLabel) ? "txt_ok" : buttonLabel);
        dismiss.SetPadding(2f, 0.2f);
        dismiss.SetFixedSize(BTN_FIXED_HEIGHT);

        // The page is not popped here, so closing it is left to the callback.
        dismiss.OnButtonClicked += () =>
        {
            if (onButtonClicked != null)
            {
                onButtonClicked();
            }
        };
        _content.Add(dismiss);

        return this;
    }
}
