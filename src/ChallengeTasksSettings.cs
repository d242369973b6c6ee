using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The challenge descriptions, loaded from updatable data, held as a lazy singleton.
/// </summary>
public class ChallengeTasksSettings : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public List<ChallengeTaskDescriptor> Descriptors = new List<ChallengeTaskDescriptor>();

	#region INSTANCE
	static ChallengeTasksSettings instance = null;

	public static ChallengeTasksSettings S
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
		instance = new ChallengeTasksSettings();
		instance.LoadData();
	}
	#endregion

	public ChallengeTaskDescriptor GetDescriptor(int challengeTaskID)
	{
		for (int index = 0; index < Descriptors.Count; index++)
		{
			if (Descriptors[index].ChallengeTaskID == challengeTaskID)
			{
				return Descriptors[index];
			}
		}
		return null;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.ChallengeTasks, DATA_FILE, this);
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
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			ChallengeTaskDescriptor descriptor = new ChallengeTaskDescriptor();
			descriptor.Load(reader);
			Descriptors.Add(descriptor);
		}
	}
	#endregion
}
