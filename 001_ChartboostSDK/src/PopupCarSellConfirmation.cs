/*
 * Confirmation dialog for selling a car. Setup builds the base frame and stores the message, car
 * and accept callback. OnStart fills _content with a title, a car card, the message with the sell
 * price, and No and Sell buttons. No only pops the popup. Sell pops it, runs the callback and
 * switches the menu to the garage tab.
 */
using UnityEngine;
using System;

public class PopupCarSellConfirmation : PopupBase
{
    private Action _onAccept;
    private CarProfile _car;
    private string _message;

    public PopupCarSellConfirmation()
    {
    }

    public PopupCarSellConfirmation Setup(string message, CarProfile car, Action onAccept)
    {
        // Narrow horizontal padding and tall vertical padding for the base frame.
        Setup(0.5f, 1.75f);
        _onAccept = onAccept;
        _message = message;
        _car = car;
        
        return this;
    }

    protected override void OnStart()
    {
        // If Setup was never called, _content is null and only base.OnStart runs.
        if (_content != null)
        {
            MetroLabel header = MetroLabel.Create(MetroStyle.Title, "txt_popupConfirmationTitle");
            header.SetFixedSize(TITLE_FIXED_HEIGHT);
            _content.Add(header);

            _content.Add(MetroSpacer.Create(0.5f));

            WidgetCarCard carWidget = WidgetCarCard.Create(_car, 1f, true,false);
            carWidget.SetFixedSize(3f);
            carWidget.SetConstraint(MetroConstraint.Square);
            _content.Add(carWidget);

            MetroGlue priceRow = MetroGlue.Create(Direction.horizontal);
            priceRow.SetPadding(0.5f);
            _content.Add(priceRow);

            MetroLabel message = MetroLabel.Create(_message);
            message.SetFont(MenuSkin.FontMedium);
            priceRow.Add(message);

            // The price is computed when the popup starts, not when Setup is called.
            LootItemAmount price = SellHelper.GetSellPrice(_car);
            MetroWidgetInventory inv = MetroWidgetInventory.Create(price, 0.5f, Direction.horizontal, MenuSkin.FontMedium, true,false);
            priceRow.Add(inv);

            MetroLayout bottom = MetroLayout.Create(Direction.horizontal);
            bottom.SetFixedSize(BTN_FIXED_HEIGHT);
            _content.Add(bottom);

            MetroButton buttonNo = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontBig), "txt_no");
            buttonNo.OnButtonClicked += () =>
            {
                AutoSingleton<MetroMenuStack>.Instance.Pop();
            };

            bottom.Add(buttonNo);

            MetroButton buttonSell = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonGreen, MenuSkin.FontBig), "txt_sell");
            buttonSell.OnButtonClicked += () =>
            {
                AutoSingleton<MetroMenuStack>.Instance.Pop();
                // The switch to the garage tab happens only when an accept callback was given.
                if (_onAccept != null)
                {
                    _onAccept();
                   MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.garage);
                }
            };

            bottom.Add(buttonSell);

            // The close button gets no extra callback, so closing relies on the inherited
            // OnCloseButton handling.
            AddStatusBar();
            AddPopupCloseButton(null);
            // Reflow once all rows have been added.
            _content.Reflow();
        }
        base.OnStart();
    }
}
