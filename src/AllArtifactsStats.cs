using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The highest value each artifact stat may reach, as a lazy singleton.
/// </summary>
public class AllArtifactsStats : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<ArtifactStatName, float> MaxValues = new Dictionary<ArtifactStatName, float>();

	#region INSTANCE
	static AllArtifactsStats instance = null;

	public static AllArtifactsStats S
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
		instance = new AllArtifactsStats();
		instance.LoadData();
	}
	#endregion

	/// <summary>
	/// The stat's highest value; a stat without one has no limit.
	/// </summary>
	public float GetMaxValue(ArtifactStatName stat)
	{
		float value;
		return MaxValues.TryGetValue(stat, out value) ? value : float.MaxValue;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.ArtifactStats, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(MaxValues.Count);
		foreach (KeyValuePair<ArtifactStatName, float> pair in MaxValues)
		{
			writer.Write((int)pair.Key);
			writer.Write(pair.Value);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared before reading so a reload replaces the data instead of adding to it.
		MaxValues.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			ArtifactStatName stat = (ArtifactStatName)reader.ReadInt32();
			MaxValues[stat] = reader.ReadSingle();
		}
	}
	#endregion
}
