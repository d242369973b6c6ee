/*
 * Quest-gated item that, when used, generates a chest from a drop list and moves its contents into
 * the player's inventory, announcing pickups and showing forced books. CanBeUsed gates Use on the
 * linked quest. Save and Load handle the two IDs after the base data and a version byte, in the
 * same order.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class OpenableQuestItem : Item
{
	private byte innerVersion = 0;

	public int LinkedQuestID = -1;
	public int DropListID = -1;

	public OpenableQuestItem():base()
	{
	}

	public OpenableQuestItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		OpenableQuestItem newItem = new OpenableQuestItem();

		newItem.LinkedQuestID = LinkedQuestID;
		newItem.DropListID = DropListID;

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	public bool CanBeUsed()
	{
		// -1 means there is no linked quest, so the item is usable at once; otherwise the player
		// must have taken or completed that quest.
		return LinkedQuestID == -1 || GameClient.player.PlayerData.IsQuestTakenOrCompleted(LinkedQuestID);
	}

	public override bool Use()
	{
		if (FPSPlayer.Instance == null ||
			!CanBeUsed())
			return false;

		// A negative DropListID skips the chest, but Use still returns true.
		if (DropListID >= 0)
		{

			GameClient.player.GenerateChest(DropListID,(chest) =>{

				UI.StartItemsAggregation();

				bool bBookShowed = false;

				HUD hud = HUD.Instance;
				FPSPlayer player = FPSPlayer.Instance;

				ItemsStorage playerInventory = GameClient.player.Inventory;
				for (int i = 0; i < chest.ItemsCount; i ++)
				{
					Item item = chest[i];
					// Amount is read from the chest item before cloning and is passed separately
					// to AddClonedItem.
					int amount = item.Amount;
					item = item.Clone();
					
					ItemsStorage.AdditionStatus status = playerInventory.AddClonedItem(item, amount);
					// Items that do not fit are skipped with no pickup message; any other status
					// counts as picked up.
					if (status != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
					{
						UI.RegisterAggregatedItem(item.ID, amount);
						player.OnItemPickup(item, amount, false);
						if (item.Type == Types.BOOK)
						{
							BookItem timeItem = (BookItem)item;
							if (timeItem.IsForced)
							{
								// The first forced book opens at once, and a later one is queued
								// on BookWindow.OnClosed. Because that delegate is assigned rather
								// than added to, each later book replaces the one queued before
								// it.
								if (bBookShowed)
								{
									BookWindow.OnClosed = delegate () {
										UI.ShowItemInformationWindow(item);
									};
								}
								else
								{
									UI.ShowItemInformationWindow(item);
								}
								bBookShowed = true;
							}
							else
							{
								if (hud != null)
									hud.RegisterItemMessage(item);
							}
						}
						else if (item.Type == Types.ARTIFACT)
						{
							if (hud != null)
								hud.RegisterItemMessage(item);
						}
					}
				}
				
				UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);

			});			
		}

		return true;
	}
	
	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		
		writer.Write(innerVersion);

		writer.Write(LinkedQuestID);
		writer.Write(DropListID);
	}
	
	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		
		byte version = reader.ReadByte();

		LinkedQuestID = reader.ReadInt32();
		DropListID = reader.ReadInt32();
	}
}
