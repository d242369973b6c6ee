using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The blueprints, as a lazy singleton.
/// </summary>
public class BlueprintsManager : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<int, BlueprintData> BlueprintsMap = new Dictionary<int, BlueprintData>();

	#region INSTANCE
	static BlueprintsManager instance = null;

	public static BlueprintsManager S
	{
		get
		{
			if (instance == null)
			{
				createInstance();
			}

			return instance;
		}
	}

	/// <summary>
	/// Reloads in place when loaded, so existing references to S see the new data.
	/// </summary>
	public static void Reload()
	{
		if (instance != null)
		{
			instance.LoadData();
		}
		else
		{
			createInstance();
		}
	}

	static void createInstance()
	{
		instance = new BlueprintsManager();
		instance.LoadData();
	}
	#endregion

	public int GetBlueprintsCount(GameModes mode)
	{
		int count = 0;
		foreach (KeyValuePair<int, BlueprintData> pair in BlueprintsMap)
		{
			if (pair.Value.SupportedGameModes.Contains(mode))
				count++;
		}
		return count;
	}

	/// <summary>
	/// A blueprint of the current mode, not assembled yet, that needs this component and that
	/// these added units of it have just made assemblable; null when there is none.
	/// </summary>
	public BlueprintData FindOptimalBlueprintByComponent(int itemID, int addedAmount)
	{
		PlayerData data = GameClient.player.PlayerData;
		int ownedAmount = GameClient.player.Inventory.GetTotalAmount(itemID);
		foreach (KeyValuePair<int, BlueprintData> pair in BlueprintsMap)
		{
			BlueprintData blueprint = pair.Value;
			int requiredAmount;
			if (!blueprint.RequiredComponentsMap.TryGetValue(itemID, out requiredAmount) ||
				ownedAmount - addedAmount >= requiredAmount ||
				data.IsBlueprintAssembled(blueprint.ID) ||
				!blueprint.SupportedGameModes.Contains(GlobalPlayerData.S.CurrentGameMode))
				continue;

			if (blueprint.CanBeAssembled())
				return blueprint;
		}
		return null;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.BlueprintsData, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(BlueprintsMap.Count);
		foreach (KeyValuePair<int, BlueprintData> pair in BlueprintsMap)
		{
			pair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared before reading so a reload replaces the data instead of adding to it.
		BlueprintsMap.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			BlueprintData data = new BlueprintData();
			data.Load(reader);
			BlueprintsMap[data.ID] = data;
		}
	}
	#endregion
}
