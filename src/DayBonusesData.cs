using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// The bonuses for surviving each day, by day number, loaded from updatable data and held as a lazy
/// singleton like HelpManager.
/// </summary>
public class DayBonusesData : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<int, DayData> Days = new Dictionary<int, DayData>();

	#region INSTANCE
	static DayBonusesData instance = null;

	public static DayBonusesData S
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
		instance = new DayBonusesData();
		instance.LoadData();
	}
	#endregion

	/// <summary>
	/// The bonuses of a day, or null when the day has none.
	/// </summary>
	public DayData this[int day]
	{
		get
		{
			DayData data;
			return Days.TryGetValue(day, out data) ? data : null;
		}
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.DayBonuses, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(Days.Count);
		foreach (KeyValuePair<int, DayData> pair in Days)
		{
			writer.Write(pair.Key);
			pair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		Days.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			int day = reader.ReadInt32();
			DayData data = new DayData();
			data.Load(reader);
			Days[day] = data;
		}
	}
	#endregion
}
