/*
 * Refreshes the inventory weight readout, triggers belt slots by index, and reveals inventory or
 * throwable controls when a quest unlock arrives.
 */
using UnityEngine;

public partial class HUD : CachedMonoBehaviour {
    public void UpdateWeight(bool isRed) {
        // Weight is divided by 1000 and shown with one decimal, and strength as a whole number, so
        // a weight of 12500 with strength 40 reads 12.5 / 40 followed by the localized unit.
        InventoryWeightLabel.text = (player.Inventory.CurrentWeight / 1000f).ToString("0.0") + " / " + player.PlayerData.StrengthValue.ToString("0") + " " + locale.Get("UI/Characteristics/Kg", null);
        var iTexture = InventoryButton.GetTexture(0);
        iTexture.color = isRed ? Color.red : Color.white;
    }

    public bool UseBeltSlot(int index) {
        // Out-of-range indexes return false without touching any button.
        if (index < 0 || index >= slotButtons.size) {
            return false;
        }
        var button = slotButtons.buffer[index];
        // Only a visible slot holding an item is clicked; otherwise the call reports false.
        if (button.Visible && button.CurrentItem != null) {
            onSlotButtonClick(button);
            return true;
        }
        return false;
    }

    public void OnFunctionalityUnlock(QuestTaskDescriptor.UnlockedActionTypes unlockedActionType) {
        switch (unlockedActionType) {
            case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_INVENTORY_ACCESS:
                InventoryButton.Visible = true;
                InventoryWeightLabel.Visible = true;
                UpdateBelt(false);
                break;
            case QuestTaskDescriptor.UnlockedActionTypes.ALLOW_THROWABLE_WEAPONS:
                getAvailableThrowableItems(ref tempThrowableItemsList, null);
                // The first available throwable becomes the selection; if none are found, -1 is
                // stored instead.
                if (tempThrowableItemsList.size > 0) {
                    var firstItem = tempThrowableItemsList[0];
                    ThrowableButtons[0].CurrentItem = firstItem;
                    player.PlayerData.SelectedThrowableItemID = firstItem.ID;
                } else {
                    player.PlayerData.SelectedThrowableItemID = -1;
                }
                ThrowableButtons[0].Visible = true;
                updateThrowablesSelectorPhase();
                break;
        }
    }
}
