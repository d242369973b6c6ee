using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// A craft under way: its recipe, the item and quantity it makes, when it started, the
/// ingredients it took (given back when cancelled) and the construction it is tied to.
/// </summary>
public class CraftedItemData : ISerializable
{
	private byte version = 0;

	public int RecipeID = -1;
	public int ItemID = -1;
	public int Quantity = 1;
	public float CraftStartTime = 0f;
	public ItemsStorage RemovedItemsStorage = null;
	public Vector3 NearestLinkedEntityPosition = Vector3.zero;

	public CraftedItemData()
	{
	}

	public CraftedItemData(int recipeID, int itemID, int quantity, float craftStartTime, ItemsStorage removedItemsStorage)
	{
		RecipeID = recipeID;
		ItemID = itemID;
		Quantity = quantity;
		CraftStartTime = craftStartTime;
		RemovedItemsStorage = removedItemsStorage;
	}

	/// <summary>
	/// The start time is kept relative to the clock, as ConstructionPlaceholder keeps its own.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(RecipeID);
		writer.Write(ItemID);
		writer.Write(Quantity);
		writer.Write(CraftStartTime - Time.time);
		UsefulServer.SerializeVector3(writer, NearestLinkedEntityPosition);
		writer.Write(RemovedItemsStorage != null);
		if (RemovedItemsStorage != null)
			RemovedItemsStorage.Save(writer);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		RecipeID = reader.ReadInt32();
		ItemID = reader.ReadInt32();
		Quantity = reader.ReadInt32();
		CraftStartTime = Time.time + reader.ReadSingle();
		NearestLinkedEntityPosition = UsefulServer.DeSerializeVector3(reader);
		RemovedItemsStorage = null;
		if (reader.ReadBoolean())
		{
			RemovedItemsStorage = new ItemsStorage();
			RemovedItemsStorage.Load(reader);
		}
	}
}
