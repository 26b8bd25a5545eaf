/*
 * Lets the player pick an amount of one loot item within a range using minus and plus buttons,
 * starting at the rounded midpoint, then passes the choice to onConfirm and closes.
 */
using UnityEngine;

public class PopupPricePicker : MetroPopupPage {
    public PopupPricePicker() {
        
    }

    public PopupPricePicker Setup(LootItemAmountRange priceRange, System.Action<LootItemAmount> onConfirm) {
        AddBackground(new MetroBackgroundSolid(MetroSkin.DarkMask));

        MetroLayout main = MetroLayout.Create(Direction.vertical);
        Add(main);

        MetroLayout row = MetroLayout.Create(Direction.horizontal);
        main.Add(row);

        // Starts at the rounded midpoint: a range of 3 to 8 gives 5.5, which Mathf.RoundToInt
        // turns into 6.
        LootItemAmount price = new LootItemAmount(priceRange.LootItem, Mathf.RoundToInt((priceRange.MinAmount + priceRange.MaxAmount) / 2.0f));

        MetroWidgetInventory display = MetroWidgetInventory.Create(price, 1, Direction.horizontal, true, false);

        MetroButton minusButton = MetroButton.Create("-");
        minusButton.OnButtonClicked += () => {
            if (price.Amount > priceRange.MinAmount) {
                // Each step stores a new amount in the captured price variable that the confirm
                // handler reads; the bound checks keep it within the range.
                price = new LootItemAmount(price.LootItem, price.Amount - 1);
                display.UpdateInventory(price);
            }
        };

        MetroButton plusButton = MetroButton.Create("+");
        plusButton.OnButtonClicked += () => {
            if (price.Amount < priceRange.MaxAmount) {
                price = new LootItemAmount(price.LootItem, price.Amount + 1);
                display.UpdateInventory(price);
            }
        };

        row.Add(minusButton);
        row.Add(display);
        row.Add(plusButton);

        MetroButton buttonConfirm = MetroButton.Create("CONFIRM");
        buttonConfirm.OnButtonClicked += () => {
            // The callback runs before the popup is popped.
            onConfirm(price);

            AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
        };

        main.Add(buttonConfirm);

        AddPopupCloseButton(null);

        return this;
    }
}
