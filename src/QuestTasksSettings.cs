using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The quest task descriptions of every map, loaded from updatable data, held as a lazy singleton.
/// </summary>
public class QuestTasksSettings : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public List<QuestTaskDescriptor> Descriptors = new List<QuestTaskDescriptor>();
	private Dictionary<int, QuestTaskDescriptor> descriptorsMap = new Dictionary<int, QuestTaskDescriptor>();
	private Dictionary<int, List<QuestTaskDescriptor>> mapDescriptors = new Dictionary<int, List<QuestTaskDescriptor>>();

	#region INSTANCE
	static QuestTasksSettings instance = null;

	public static QuestTasksSettings S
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
	/// Reloads in place when loaded, so existing references to S see the new descriptions.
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
		instance = new QuestTasksSettings();
		instance.LoadData();
	}
	#endregion

	public QuestTaskDescriptor GetQuestDescriptor(int questID)
	{
		QuestTaskDescriptor descriptor;
		return descriptorsMap.TryGetValue(questID, out descriptor) ? descriptor : null;
	}

	/// <summary>
	/// The descriptions of a map's quests, or null when the map has none.
	/// </summary>
	public List<QuestTaskDescriptor> GetDescriptors(int mapID)
	{
		List<QuestTaskDescriptor> descriptors;
		return mapDescriptors.TryGetValue(mapID, out descriptors) ? descriptors : null;
	}

	/// <summary>
	/// How many tutorial quests the maps of a game mode have.
	/// </summary>
	public int GetTutorialQuestsCount(GameModes gameMode)
	{
		int count = 0;
		for (int index = 0; index < Descriptors.Count; index++)
		{
			MapDescription map = MapsDescriptions.S.GetMapByID(Descriptors[index].MapID);
			if (Descriptors[index].IsTutorialQuest && map != null && map.Mode == gameMode)
			{
				count++;
			}
		}
		return count;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.QuestTasks, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(Descriptors.Count);
		for (int index = 0; index < Descriptors.Count; index++)
		{
			Descriptors[index].Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared before reading so a reload replaces the descriptions instead of appending.
		Descriptors.Clear();
		descriptorsMap.Clear();
		mapDescriptors.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			QuestTaskDescriptor descriptor = new QuestTaskDescriptor();
			descriptor.Load(reader);
			Descriptors.Add(descriptor);
			descriptorsMap[descriptor.ID] = descriptor;
			if (!mapDescriptors.ContainsKey(descriptor.MapID))
			{
				mapDescriptors.Add(descriptor.MapID, new List<QuestTaskDescriptor>());
			}
			mapDescriptors[descriptor.MapID].Add(descriptor);
		}
	}
	#endregion
}
