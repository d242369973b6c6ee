/*
 * Keeps character descriptions in a dictionary keyed by ID, created on first access to S and
 * refilled in place by Reload. The data is a version byte and a count, then each character's ID
 * followed by its own record.
 */
using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// The playable characters, by ID, loaded from updatable data and held as a lazy singleton like
/// HelpManager.
/// </summary>
public class CharactersDescriptions : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<int, CharacterDescription> Descriptions = new Dictionary<int, CharacterDescription>();

	#region INSTANCE
	static CharactersDescriptions instance = null;

	public static CharactersDescriptions S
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
			// The existing instance is refilled, so code holding S sees the new data.
			instance.LoadData();
		}
		else
		{
			createInstance();
		}
	}

	static void createInstance()
	{
		instance = new CharactersDescriptions();
		instance.LoadData();
	}
	#endregion

	/// <summary>
	/// The character with the ID, or null.
	/// </summary>
	public CharacterDescription GetCharByID(int id)
	{
		CharacterDescription description;
		return Descriptions.TryGetValue(id, out description) ? description : null;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.Characters, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(Descriptions.Count);
		foreach (KeyValuePair<int, CharacterDescription> pair in Descriptions)
		{
			// The key is written before the description; Load reads it into the description's ID.
			writer.Write(pair.Key);
			pair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared so a reload drops characters missing from the new data.
		Descriptions.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			CharacterDescription description = new CharacterDescription();
			description.ID = reader.ReadInt32();
			description.Load(reader);
			// Assignment through the indexer means that with a duplicate ID the later record wins
			// instead of throwing.
			Descriptions[description.ID] = description;
		}
	}
	#endregion
}
