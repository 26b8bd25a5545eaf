/*
 * Builds one tutorial step top to bottom: a fixed-height title, an optional scaled picture, the
 * localized message wrapped at 36 characters, and a single button that also answers Escape.
 * Clicking the button pops this popup off the menu stack and then calls the continuation.
 */
using System;
using UnityEngine;

/// <summary>
/// A tutorial step: title, picture, message and one button that closes the popup, then runs the
/// continuation.
/// </summary>
public class PopupTutorial : PopupBase
{
    public PopupTutorial Setup(TutorialType type, string title, string message, string actionMessage, string sprite, float scale, Action continuation)
    {
        Setup(0.5f, 2f);

        MetroLabel label = MetroLabel.Create(MetroStyle.Title, title);
        label.SetFixedSize(TITLE_FIXED_HEIGHT);
        _content.Add(label);

        MetroIcon icon = MetroIcon.Create(sprite, scale);
        // When no icon comes back, the step simply has no picture and the rest of the layout is
        // unchanged.
        if (icon != null)
        {
            _content.Add(icon.SetMass(3f));
        }

        label = MetroLabel.Create(new MetroStyleParagraph(Color.white), StringWrappingExtension.Wrap(message.Localize(), 36));
        label.SetMass(2f);
        _content.Add(label);

        MetroButton button = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonYellow, MenuSkin.FontBig), actionMessage);
        button.SetPadding(2f, 0.2f);
        button.SetFixedSize(BTN_FIXED_HEIGHT);
        button.AddSpecialKey(KeyCode.Escape);
        button.OnButtonClicked += () =>
        {
            // The popup is popped before the continuation runs, so the continuation sees the stack
            // without it. A null continuation throws on click.
            AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
            continuation();
        };
        _content.Add(button);
        return this;
    }
}
