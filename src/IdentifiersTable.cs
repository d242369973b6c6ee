using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// The shape that every identifiers table shares (ItemIdentifiers, MapIdentifiers ...): the names
/// of a data set's IDs, loaded from updatable data and held as a lazy singleton like HelpManager.
/// </summary>
public abstract class IdentifiersTable<T> : ISerializable where T : IdentifiersTable<T>, new()
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<int, string> Values = new Dictionary<int, string>();

	#region INSTANCE
	static T instance = null;

	public static T S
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
	/// Reloads in place when loaded, so existing references to S see the new names.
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
		instance = new T();
		instance.LoadData();
	}
	#endregion

	/// <summary>
	/// The data set's folder: its storage key in StorageNames.
	/// </summary>
	protected abstract string Folder { get; }

	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(Folder, DATA_FILE, this);
	}

	/// <summary>
	/// The name of an ID, or an empty string for an ID the table does not hold.
	/// </summary>
	public string GetValue(int id)
	{
		string value;
		return Values.TryGetValue(id, out value) ? value : string.Empty;
	}

	/// <summary>
	/// The ID of a name, or -1 when no ID has it.
	/// </summary>
	public int FindIDByValue(string value)
	{
		foreach (KeyValuePair<int, string> pair in Values)
		{
			if (pair.Value == value)
			{
				return pair.Key;
			}
		}
		return -1;
	}

	#region SERIALIZATION
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(Values.Count);
		foreach (KeyValuePair<int, string> pair in Values)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared before reading so a reload replaces the names instead of adding to them.
		Values.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			int id = reader.ReadInt32();
			Values[id] = reader.ReadString();
		}
	}
	#endregion
}
