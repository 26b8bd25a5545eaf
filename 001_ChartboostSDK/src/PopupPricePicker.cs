using UnityEngine;

public class PopupPricePicker : MetroPopupPage {
    public PopupPricePicker() {
        
    }

    public PopupPricePicker Setup(LootItemAmountRange priceRange, System.Action<LootItemAmount> onConfirm) {
        AddBackground(new MetroBackgroundSolid(MetroSkin.DarkMask));

        MetroLayout a = MetroLayout.Create(Direction.vertical);
        Add(a);

        MetroLayout b = MetroLayout.Create(Direction.horizontal);
        a.Add(b);

        // Starts at the midpoint rounded; e.g. range 1..4 gives 2.5, rounded to 2.
        LootItemAmount lia = new LootItemAmount(priceRange.LootItem, Mathf.RoundToInt((priceRange.MinAmount + priceRange.MaxAmount) / 2.0f));

        MetroWidgetInventory display = MetroWidgetInventory.Create(lia, 1, Direction.horizontal, true, false);

        MetroButton minusButton = MetroButton.Create("-");
        minusButton.OnButtonClicked += () => {
            // Clamped to the range one step at a time; the amount object is replaced, not mutated.
            if (lia.Amount > priceRange.MinAmount) {
                lia = new LootItemAmount(lia.LootItem, lia.Amount - 1);
                display.UpdateInventory(lia);
            }
        };

        MetroButton plusButton = MetroButton.Create("+");
        plusButton.OnButtonClicked += () => {
            if (lia.Amount < priceRange.MaxAmount) {
                lia = new LootItemAmount(lia.LootItem, lia.Amount + 1);
                display.UpdateInventory(lia);
            }
        };

        b.Add(minusButton);
        b.Add(display);
        b.Add(plusButton);

        MetroButton buttonConfirm = MetroButton.Create("CONFIRM");
        buttonConfirm.OnButtonClicked += () => {
            // The callback gets the amount as last shown, before the popup is popped.
            onConfirm(lia);

            AutoSingleton<MetroMenuStack>.Instance.Pop(MetroAnimation.popup);
        };

        a.Add(buttonConfirm);

        AddPopupCloseButton(null);

        return this;
    }
}
