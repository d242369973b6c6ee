using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The global task descriptions, loaded from updatable data, held as a lazy singleton.
/// </summary>
public class GlobalTasksSettings : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public List<GlobalTaskDescriptor> Descriptors = new List<GlobalTaskDescriptor>();
	private Dictionary<int, GlobalTaskDescriptor> descriptorsMap = new Dictionary<int, GlobalTaskDescriptor>();
	private Dictionary<GameModes, List<GlobalTaskDescriptor>> modeDescriptors = new Dictionary<GameModes, List<GlobalTaskDescriptor>>();

	#region INSTANCE
	static GlobalTasksSettings instance = null;

	public static GlobalTasksSettings S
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
		instance = new GlobalTasksSettings();
		instance.LoadData();
	}
	#endregion

	public GlobalTaskDescriptor GetDescriptor(int globalTaskID)
	{
		GlobalTaskDescriptor descriptor;
		return descriptorsMap.TryGetValue(globalTaskID, out descriptor) ? descriptor : null;
	}

	/// <summary>
	/// The descriptions of a game mode's tasks, or null when the mode has none.
	/// </summary>
	public List<GlobalTaskDescriptor> GetDescriptors(GameModes gameMode)
	{
		List<GlobalTaskDescriptor> descriptors;
		return modeDescriptors.TryGetValue(gameMode, out descriptors) ? descriptors : null;
	}

	public List<GlobalTaskDescriptor> GetDescriptorsForAllGameModes()
	{
		return Descriptors;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.GlobalTasks, DATA_FILE, this);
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
		modeDescriptors.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			GlobalTaskDescriptor descriptor = new GlobalTaskDescriptor();
			descriptor.Load(reader);
			Descriptors.Add(descriptor);
			descriptorsMap[descriptor.GlobalTaskID] = descriptor;
			for (int mode = 0; mode < descriptor.SupportedGameModesList.Count; mode++)
			{
				GameModes gameMode = descriptor.SupportedGameModesList[mode];
				if (!modeDescriptors.ContainsKey(gameMode))
				{
					modeDescriptors.Add(gameMode, new List<GlobalTaskDescriptor>());
				}
				modeDescriptors[gameMode].Add(descriptor);
			}
		}
	}
	#endregion
}
