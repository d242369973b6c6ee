/*
 * Belongs to the HUD component and covers three jobs: building dialog lines, keeping
 * equipment-dependent UI in step with the player's slots, and teardown. getDialogPart looks up the
 * localized dialog text. It then adds a coloured speaker name and sets an icon path. The two
 * update methods read the equipped backpack, helmet and vest. updateArtifactSlots clears artifact
 * slots beyond the unlocked count. OnDestroy removes the event handlers, unloads UI textures and
 * clears the static Instance.
 */
using UnityEngine;
using Debuffs;

public partial class HUD : CachedMonoBehaviour
{
	private string getDialogPart(int questID, DialogTypes dialogType, int n, int dialogNPC, ref string iconPostfix, bool bVerifyOnly = false)
	{
		// The key is the quest identifier, dialog type and line index, so n = 2 ends the key with
		// "/2".
		string localeKey = QuestTaskIdentifiers.S.GetValue(questID) + "/" + dialogType + "/" + n;

		bool isNPCPart = true;

		// The plain key is tried first, then the "/N" (NPC) variant. Otherwise "/P" is assumed and
		// the line counts as the player's, even if that key is also missing.
		if (!locale.ContainsKey(localeKey))
		{
			if (locale.ContainsKey(localeKey + "/N"))
				localeKey += "/N";
			else
			{
				localeKey += "/P";
				isNPCPart = false;
			}
		}

		// A missing key yields an empty string, which skips the decoration below.
		string rs = locale.Get(localeKey, string.Empty);

		// Verify-only calls return the bare text and leave iconPostfix untouched.
		if (!bVerifyOnly && rs.Length > 0)
		{
			NPCData npc = isNPCPart ? NPCsManager.S[dialogNPC] : null;

			if (isNPCPart && npc == null)
			{
				Debug.LogError("Can't show dialog part, because dialog NPC is not specified for quest " + QuestTaskIdentifiers.S.GetValue(questID) + "!");
				return string.Empty;
			}

			string color = isNPCPart ? encodedNPCColor : encodedPlayerColor;
			string name  = isNPCPart ? npc.Title       : locale.Get("UI/Dialogs/Player", null);
			
			rs =  color + name + "[-]: " + rs;

			// Written only when decorated text is produced; otherwise the caller's value stays as
			// it was.
			iconPostfix = "/NPCs/" + (isNPCPart ? npc.IconName : "player");
		}

		return rs;
	}

    private void updateInventoryButtonTexture()
    {
        Item item = player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.BACKPACK);

        // With no backpack equipped, the default backpack's shop item supplies the icon. If
        // neither is found, the button keeps its current icon.
        if (item == null)
            item = shopManager.GetAnyShopItem(player.PlayerData.DefaultBackpackID);

        if (item != null)
        {
            InventoryButton.DynamicIconSubFolder = "Items";
            InventoryButton.DynamicIcon = item.IconName;
        }
    }

    private void updateArtifactSlots()
    {
        // An empty slot yields null, which the casts pass through.
        var helm = (ArmorItem)player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.HELMET);
        var vest = (ArmorItem)player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.VEST);
        var backpack = (BackpackItem)player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.BACKPACK);

        var nArtifacts = 0;

        if (helm != null)
        {
            nArtifacts += helm.AdditionalArtifactSlots;
        }
        if (vest != null)
        {
            nArtifacts += vest.AdditionalArtifactSlots;
        }
        if (backpack != null)
        {
            nArtifacts += backpack.AdditionalArtifactSlots;
        }

        // Seven artifact slots are checked. Offset k is active when k < 1 + nArtifacts, so one
        // slot is always open. Example: helm 1, vest 0 and backpack 2 give nArtifacts 3, so
        // offsets 0–3 stay active and 4–6 are cleared.
        for (var i = InventorySlots.ItemSlotsEquipmentIndex.ARTIFACT_1; i < InventorySlots.ItemSlotsEquipmentIndex.ARTIFACT_1 + 7; ++i)
        {
            var isNotActive = (int)i - (int)InventorySlots.ItemSlotsEquipmentIndex.ARTIFACT_1 >= 1 + nArtifacts;

            if (isNotActive)
            {
                var item = player.InventorySlots.GetItemForSlot((int)i);

                if (item != null)
                {
                    player.InventorySlots.RemoveItem(item);
                    // A backpack removed here is replaced in the same slot by the first default
                    // backpack found in the inventory, if there is one.
                    if (item.EquipmentType == Item.EquipmentTypes.BACKPACK)
                    {
                        var backpacks = player.Inventory.GetItemsByID(player.PlayerData.DefaultBackpackID);

                        if (backpacks != null && backpacks.Count > 0)
                            player.InventorySlots.InsertItem(backpacks[0], (int)i, true);
                    }
                }
            }
        }
    }

	private void OnDestroy()
	{
        // Without a player the player-side handlers stay attached and an error is logged, but the
        // rest of the teardown still runs.
        if (GameClient.HasPlayer)
        {
            player.Inventory.onChange -= onPlayerInventoryChanged;
            player.Inventory.onItemAdded -= onItemAddedToPlayerInventory;
            player.InventorySlots.onSlotChanged -= onPlayerInventorySlotsChanged;
            player.InventorySlots.onWeaponIndexChanged -= onPlayerInventoryWeaponIndexChanged;
            player.tasksManager.OnQuestTaskCompletion -= onQuestTaskCompletion;
            player.tasksManager.OnQuestTaskDeliveryStart -= onQuestTaskDeliveryStart;
            player.PlayerData.myDebuffsController.OnAppliedDebuff -= onAppliedPlayerDebuff;
            player.PlayerData.myDebuffsController.OnClearedDebuff -= onRemovedPlayerDebuff;
        }
        else
            Debug.LogError("HUD.OnDestroy() has failed!");

		UITexturesManager.Unload(ObserverTexture);
		UITexturesManager.Unload(FishCatchingTexture);
		UITexturesManager.Unload(BlackoutTexture);
		UITexturesManager.Unload(SaveIndicatorTexture);
		UITexturesManager.Unload(SaveIndicatorOverlayTexture);

        if (DayController.S != null)
			DayController.S.OnTimeOfTheDayChanged -= OnTimeOfTheDayChanged;

		// This handler is only removed on secondary maps and only while the controller exists.
		if (Useful.GetCurrentMapType() == MapTypes.SECONDARY && RadiationController.Contoroller != null)
            RadiationController.Contoroller.OnActivated -= onRadiationControllerActivated;

		if (activeTask != null)
			activeTask.onProgressChanged -= updateTaskProgress;

		UICamera.RemoveGlobalEventCallback(onGlobalUIEvent);
		UICamera.onScreenResize -= onScreenResize;

		Instance = null;
	}
}
