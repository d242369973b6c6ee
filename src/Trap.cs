using System.Collections.Generic;
using System.IO;

/// <summary>
/// The catch of a built trap. Every catch period an empty trap catches loot from its item's drop
/// list and wears down; a worn-out trap that has been emptied is gone.
/// </summary>
public class Trap : ItemsStorage
{
	public int ItemID = -1;
	/// <summary>Percent left, from 100 down to 0.</summary>
	public int Durability = 100;

	private float catchTimeLeft = -1f;
	private byte innerVersion = 0;

	public Trap()
	{
	}

	public Trap(int itemID)
	{
		ItemID = itemID;
	}

	/// <summary>
	/// Runs one second of the trap; false once it is worn out and empty.
	/// </summary>
	public bool Tick()
	{
		return OnTimeSkipped(1f);
	}

	/// <summary>
	/// Runs the given seconds of the trap; false once it is worn out and empty.
	/// </summary>
	public bool OnTimeSkipped(float seconds)
	{
		TrapItem trapItem = ShopsManager.S.GetAnyShopItem(ItemID) as TrapItem;
		if (trapItem != null)
		{
			if (catchTimeLeft < 0f)
				catchTimeLeft = trapItem.CatchPeriod;

			catchTimeLeft -= seconds;
			// A trap holds one catch: the next one waits until it is emptied.
			if (catchTimeLeft <= 0f && ItemsCount == 0 && Durability > 0)
			{
				catchTimeLeft = trapItem.CatchPeriod;
				List<Item> caught = GameClient.player.GenerateItemsList(trapItem.DropListID, -1);
				if (caught != null)
				{
					for (int i = 0; i < caught.Count; i++)
						AddItem(caught[i], true);
				}
				Durability = System.Math.Max(Durability - trapItem.DurabilityLossPerCatch, 0);
			}
		}

		return Durability > 0 || ItemsCount > 0;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);
		writer.Write(ItemID);
		writer.Write(Durability);
		writer.Write(catchTimeLeft);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte loadedVersion = reader.ReadByte();
		ItemID = reader.ReadInt32();
		Durability = reader.ReadInt32();
		catchTimeLeft = reader.ReadSingle();
	}
}
