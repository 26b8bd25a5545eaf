/*
 * Asks the player to confirm a loot change, showing a message, an optional icon and a Yes button
 * that displays the price. Each Setup overload stores the message, price, accept callback, expense
 * flag and icon before calling CreateLayout, which reads those fields, so they must be set first.
 * Yes pops the popup and runs the accept callback; for an expense the inventory cannot cover, it
 * instead hands a follow-up to the shop's can't-afford flow. The overload that takes a price
 * function also polls it every second to refresh the Yes amount, and closes the popup through
 * onExpire once the price runs out.
 */
using UnityEngine;
using System.Collections;

public class PopupLootChangeConfirmation : PopupBase {
    // Content
    // -----------------------------
    private MetroButton _btnNo;
    private WidgetIconButton _btnYes;

    // Properties
    // -----------------------------
    private MetroLabel _amountLabel;
    private System.Action _onAccept;
    /// <summary>
    /// Price shown on Yes and passed to CanAfford; the polling coroutine replaces it whenever the
    /// fetched price differs.
    /// </summary>
    private LootItemAmount _price;
    private string _message;
    /// <summary>
    /// An empty name makes CreateLayout skip the icon row.
    /// </summary>
    private string _iconName;
    private float _iconScale;
    /// <summary>
    /// When false, Yes accepts without checking whether the inventory can afford the price.
    /// </summary>
    private bool _expense;

    public PopupLootChangeConfirmation Setup(string message, System.Func<LootItemAmount> getPrice, System.Action onAccept, System.Action onExpire, bool expense) {
        Setup(0.5f, 3.75f);

        _onAccept = onAccept;
        _message = message;
        _price = getPrice();
        _expense = expense;
        _iconName = string.Empty;
        _iconScale = 1;
        // Unity runs the coroutine up to its first yield right here, before CreateLayout, so that
        // first pass finds _amountLabel null and skips the label update.
        StartCoroutine(UpdatePriceCR(getPrice, onExpire));

        CreateLayout();

        return this;
    }

    public PopupLootChangeConfirmation Setup(string message, LootItemAmount lootItemAmount, System.Action onAccept, bool expense) {
        Setup(0.5f, 3.75f);

        _onAccept = onAccept;
        _price = lootItemAmount;
        _message = message;
        _expense = expense;
        _iconName = string.Empty;
        _iconScale = 1;

        CreateLayout();

        return this;
    }

    public PopupLootChangeConfirmation Setup(string icon, float iconScale, string message, LootItemAmount lootItemAmount, System.Action onAccept, bool expense)
    {
        Setup(0.5f, 2.5f);

        _onAccept = onAccept;
        _price = lootItemAmount;
        _message = message;
        _expense = expense;
        _iconName = icon;
        _iconScale = iconScale;
        
        CreateLayout();

        return this;
    }

    protected void CreateLayout()
    {
        // With no content container nothing is built and both buttons stay null, so the label
        // setters below do nothing.
        if (_content != null) {
            MetroLabel label = MetroLabel.Create(MetroStyle.Title, "txt_popupConfirmationTitle");
            label.SetFixedSize(TITLE_FIXED_HEIGHT);
            _content.Add(label);

            MetroLayout layout = MetroLayout.Create(Direction.vertical);
            layout.SetPadding(0.5f);

            _content.Add(layout);

            if (!string.IsNullOrEmpty(_iconName))
            {
                MetroIcon icon = MetroIcon.Create(_iconName, _iconScale);
                icon.SetFixedSize(2.25f);

                layout.Add(icon);
            }

            label = MetroLabel.Create(_message);
            label.SetFont(MenuSkin.FontMedium);
            layout.Add(label);

            MetroLayout buttonsLayout = MetroLayout.Create(Direction.horizontal);
            buttonsLayout.SetFixedSize(BTN_FIXED_HEIGHT);
            _content.Add(buttonsLayout);

            _btnNo = MetroButton.Create(
                new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontBig),
                "txt_no");
            _btnNo.OnButtonClicked += () => {
                AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
            };
            buttonsLayout.Add(_btnNo);

            _btnYes = WidgetIconButton.Create(
                new MetroStyleMenuButton(MenuSkin.ColorButtonGreen, MenuSkin.FontBig),
                "txt_yes", string.Empty, 1, false, _price, 0.5f);
            _btnYes.OnButtonClicked += () => {
                AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                if (_onAccept != null)
                {
                    // A non-expense change, or one the inventory can afford, runs the callback at
                    // once.
                    if (_expense == false || AutoSingleton<GameStateLocalManager>.Instance.State.Profile.LootInventory.CanAfford(_price)) {
                        _onAccept();
                    } else {
                        // Say you can't afford "Yes"
                        System.Action followUpAction = () => {
                            // The follow-up accepts and then switches to the garage tab; the shop
                            // helper receives it along with the price.
                            _onAccept();
                            MenuContainer.Instance.ChangeTab(WidgetTabsBar.Tabs.garage);
                        };

                        MenuShopHelper.HandleCantAfford(_price, followUpAction);
                    }
                }
            };
            buttonsLayout.Add(_btnYes);

            _amountLabel = _btnYes.GetAmountLabel();

            AddStatusBar();
            AddPopupCloseButton(null);
        }
    }

    /// <summary>
    /// Takes effect only after Setup has created the button; the text is localized before display.
    /// </summary>
    public void SetButtonNoLabel(string text) {
        if (_btnNo != null) {
            _btnNo.SetText(text.Localize());
        }
    }

    public void SetButtonYesLabel(string text) {
        if (_btnYes != null) {
            _btnYes.SetText(text.Localize());
        }
    }

    // Private methods
    // -----------------------------
    private IEnumerator UpdatePriceCR(System.Func<LootItemAmount> getPrice, System.Action onExpire)
    {
        while (gameObject != null)
        {
            LootItemAmount newPrice = getPrice();
            // A null or non-positive price ends polling; the popup is popped, and onExpire runs,
            // only if this popup is still on top of the menu stack.
            if(newPrice == null || newPrice.Amount <= 0)
            {
                // expire
                if (AutoSingleton<MetroMenuStack>.Instance.Peek() == this) {
                    AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
                    if (onExpire != null) {
                        onExpire();
                    }
                }
                break;
            }

            // Rewrites the label and reflows its parent only when the price changes, keeping the
            // shown amount and _price in step.
            if (_amountLabel != null && !_price.Equals(newPrice))
            {
                _amountLabel.SetText(newPrice.Amount.ToString());
                _price = newPrice;
                _amountLabel.Parent.Reflow();
            }
                                    
            yield return new WaitForSeconds(1);
        }
    }
}
