/*
 * Holds debuff parameter sets keyed by integer ID in a single instance that the S getter creates
 * on first access and fills through Useful.LoadUpdatableData, which reads the data into this
 * object. Reload refills the existing instance when there is one, so code already holding S sees
 * the new data. Save and Load share one layout: a version byte, an entry count, then each ID
 * followed by its parameters' own serialized form.
 */
using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// The described debuffs, by their DebuffIdentifiers ID, loaded from updatable data and held as a
/// lazy singleton like HelpManager.
/// </summary>
public class DebuffsDescriptions : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<int, AllDebuffParameters> Descriptions = new Dictionary<int, AllDebuffParameters>();

	#region INSTANCE
	static DebuffsDescriptions instance = null;

	public static DebuffsDescriptions S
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
		instance = new DebuffsDescriptions();
		instance.LoadData();
	}
	#endregion

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.Debuffs, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(Descriptions.Count);
		foreach (KeyValuePair<int, AllDebuffParameters> pair in Descriptions)
		{
			writer.Write(pair.Key);
			pair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Clearing first makes a reload replace the entries instead of merging new ones into the
		// old.
		Descriptions.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			int id = reader.ReadInt32();
			AllDebuffParameters parameters = new AllDebuffParameters();
			parameters.Load(reader);
			// With indexer assignment, a repeated ID keeps its last entry where Add would throw.
			Descriptions[id] = parameters;
		}
	}
	#endregion
}
