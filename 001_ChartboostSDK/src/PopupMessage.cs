/*
 * Builds a simple notice popup with a title, the localized message wrapped at 36 characters, and
 * one button that closes the popup before running an optional callback.
 */
using System;

public class PopupMessage : PopupBase {
    // Constructor
    // -----------------------------
    public PopupMessage() {

    }

    // Public methods
    // -----------------------------
    public PopupMessage Setup(string title, string message) {
        // An empty label makes the button fall back to the txt_ok caption.
        return Setup(title, message, string.Empty);
    }

    public PopupMessage Setup(string title, string message, string btnLabel, System.Action onBtnClick = null) {
        Setup(0.5f, 3);

        MetroLabel label = MetroLabel.Create(MetroStyle.Title, title);
        label.SetFixedSize(TITLE_FIXED_HEIGHT);
        _content.Add(label);

        var msg = StringWrappingExtension.Wrap(message.Localize(), 36);

        label = MetroLabel.Create(new MetroStyleParagraph(UnityEngine.Color.white), msg);
        label.SetMass(5);
        _content.Add(label);

        MetroButton btnOk = MetroButton.Create(
            new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontBig),
            string.IsNullOrEmpty(btnLabel) ? "txt_ok" : btnLabel);

        btnOk.SetPadding(2.0f, 0.2f);
        btnOk.SetFixedSize(BTN_FIXED_HEIGHT);
        btnOk.OnButtonClicked += () => {
            // Pops first, so any page the callback pushes lands on the stack after this popup is
            // gone.
            AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
            if (onBtnClick != null)
            {
                onBtnClick();
            }
        };

        _content.Add(btnOk);

        AddStatusBar();


        return this;
    }
}
