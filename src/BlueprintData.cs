using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// A blueprint: assembled from components (item ID, amount), it unlocks its entity (for an item,
/// EntityID is the recipe it unlocks).
/// </summary>
public class BlueprintData : ISerializable
{
	private byte version = 0;

	public int ID = -1;
	public EntityTypes EntityType = EntityTypes.Item;
	public int EntityID = -1;
	public string IconName = string.Empty;
	public Dictionary<int, int> RequiredComponentsMap = new Dictionary<int, int>();
	public HashSet<GameModes> SupportedGameModes = new HashSet<GameModes>();

	public string Title
	{
		get { return Locale.Instance.Get("Blueprints/" + BlueprintIdentifiers.S.GetValue(ID), string.Empty); }
	}

	/// <summary>
	/// Whether the player's inventory holds every component.
	/// </summary>
	public bool CanBeAssembled()
	{
		foreach (KeyValuePair<int, int> pair in RequiredComponentsMap)
		{
			if (GameClient.player.Inventory.GetTotalAmount(pair.Key) < pair.Value)
				return false;
		}
		return true;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write((int)EntityType);
		writer.Write(EntityID);
		writer.Write(IconName);
		DataLists.SaveMap(writer, RequiredComponentsMap);
		DataLists.SaveModes(writer, SupportedGameModes);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		EntityType = (EntityTypes)reader.ReadInt32();
		EntityID = reader.ReadInt32();
		IconName = reader.ReadString();
		DataLists.LoadMap(reader, RequiredComponentsMap);
		DataLists.LoadModes(reader, SupportedGameModes);
	}
}
