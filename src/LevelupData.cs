using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// The player's levels: the experience each needs and the items it rewards, loaded from updatable
/// data and held as a lazy singleton like HelpManager.
/// </summary>
public class LevelupData : ISerializable
{
	private const string DATA_FILE = "Data";

	/// <summary>
	/// One level: the total experience it needs, and the rewarded amounts by item ID.
	/// </summary>
	public class Level
	{
		public long Experience;
		public Dictionary<int, int> ItemRewards = new Dictionary<int, int>();
	}

	byte version;
	/// <summary>
	/// Levels from 2 up: Levels[0] is level 2.
	/// </summary>
	public List<Level> Levels = new List<Level>();

	#region INSTANCE
	static LevelupData instance = null;

	public static LevelupData S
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
		instance = new LevelupData();
		instance.LoadData();
	}
	#endregion

	/// <summary>
	/// The level above the given one, or null at the top.
	/// </summary>
	public Level GetNextLevel(int level)
	{
		int index = level - 1;
		return index >= 0 && index < Levels.Count ? Levels[index] : null;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.Levelup, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(Levels.Count);
		for (int index = 0; index < Levels.Count; index++)
		{
			Level level = Levels[index];
			writer.Write(level.Experience);
			writer.Write(level.ItemRewards.Count);
			foreach (KeyValuePair<int, int> pair in level.ItemRewards)
			{
				writer.Write(pair.Key);
				writer.Write(pair.Value);
			}
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		Levels.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			Level level = new Level();
			level.Experience = reader.ReadInt64();
			int rewardsCount = reader.ReadInt32();
			for (int reward = 0; reward < rewardsCount; reward++)
			{
				int itemID = reader.ReadInt32();
				level.ItemRewards[itemID] = reader.ReadInt32();
			}
			Levels.Add(level);
		}
	}
	#endregion
}
