/*
 * Abstract popup base that builds a shared vertical frame: a fixed top spacer that can hold a
 * status bar, a padded frame with a nine-slice visual border, an inner vertical _content layout
 * for subclasses to fill, and a fixed bottom spacer. Subclasses call Setup(paddingX, paddingY)
 * first and then add to _content. They may then call AddStatusBar and AddPopupCloseButton, which
 * attach to the spacer and frame that Setup created.
 */
using UnityEngine;
using System;

public abstract class PopupBase : MetroPopupPage
{
    /// <summary>
    /// Fixed heights used by subclasses for their title and button rows.
    /// </summary>
    protected const float TITLE_FIXED_HEIGHT = 0.8f;
    protected const float BTN_FIXED_HEIGHT = 1.2f;

    protected MetroWidget _content;
    private MetroWidget _topSpacer;
    private MetroWidget _frame;
    protected PopupBase() { }

    public PopupBase Setup(float framePaddingX, float framePaddingY)
    {
        AddBackground(new MetroBackgroundSolid(MetroSkin.DarkMask));

        MetroLayout main = MetroLayout.Create(Direction.vertical);
        Add(main);

        // Top spacer
        _topSpacer = MetroSpacer.Create().SetFixedSize(0.75f);
        main.Add(_topSpacer);

        //Popup Frame
        _frame = MetroSpacer.Create();
        // The visual frame inside adds 0.6 of its own, so for framePaddingY 1.75 this sets 1.15,
        // and 1.15 plus 0.6 gives 1.75 in total.
        _frame.SetPadding(framePaddingX - 0.6f, framePaddingY - 0.6f);
        main.Add(_frame);

        //Visual frame
        MetroSpacer framePopup = MetroSpacer.Create();
        framePopup.SetPadding(0.6f);
        framePopup.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9PopupFrame));
        _frame.Add(framePopup);

        _content = MetroLayout.Create(Direction.vertical);
        _content.SetPadding(0.25f);
        framePopup.Add(_content);

        main.Add(MetroSpacer.Create().SetFixedSize(0.75f));

        return this;
    }

    /// <summary>
    /// Does nothing before Setup, because _topSpacer is still null. Clicks on the bar are enabled
    /// when no MenuContainer exists, or when it is not in tutorial mode.
    /// </summary>
    public void AddStatusBar()
    {
        if (_topSpacer != null)
        {
            MenuStatusBar topHUD = MenuStatusBar.Create(false);
            _topSpacer.Add(topHUD);
            topHUD.SetEnableClick(!MenuContainer.IsInstantiated() || !MenuContainer.Instance.TutorialMode);

            // Reflow so the spacer lays out the bar that was just added.
            _topSpacer.Reflow();
        }
    }

    /// <summary>
    /// A non-null callback is added to OnCloseButtonClicked, so each call adds another subscriber.
    /// The button row goes into _frame, or onto the page itself if Setup has not created a frame.
    /// The square red close button also answers the Escape key.
    /// </summary>
    public override void AddPopupCloseButton(Action callback)
    {
        if (callback != null)
        {
            OnCloseButtonClicked += callback;
        }
        MetroLayout buttonsZone = MetroLayout.Create(Direction.horizontal);
        if (_frame != null)
        {
            _frame.Add(buttonsZone);
        }
        else
        {
            Add(buttonsZone);
        }

        MetroSpacer topSpacer  = MetroSpacer.Create();
        buttonsZone.Add(topSpacer);

        var buttonColumn = MetroLayout.Create(Direction.vertical);
        buttonColumn.SetFixedSize(1f);
        buttonsZone.Add(buttonColumn);

        MetroPivot pivot = MetroPivot.Create(new Vector3(0f, 0f, -1f));
        pivot.SetFixedSize(1f);
        buttonColumn.Add(pivot);

        _buttonClose = MetroButton.Create();
        _buttonClose.AddBackground(new MetroBackgroundSlice9(MenuSkin.Slice9Button));
        _buttonClose.SetColor(MenuSkin.ColorButtonRed);
        _buttonClose.SetConstraint(MetroConstraint.Square);

        _buttonClose.Add(MetroIcon.Create(MenuSpriteID.ICONCLOSE, 1f));
        _buttonClose.AddSpecialKey(KeyCode.Escape);
        pivot.Add(_buttonClose);
        buttonColumn.Add(MetroSpacer.Create());

        // Routes the click to the inherited OnCloseButton.
        _buttonClose.OnButtonClicked += () => 
        {
            OnCloseButton();
        };
    }
}
