using System.Collections.Generic;
using System.IO;
using Shared;

/// <summary>
/// A map of a game mode (a story or survival map, or an adventure): its scene, its unlock
/// requirements, the player's starting items, and the limits and factors it plays with.
/// </summary>
public class MapDescription : ISerializable
{
	private byte version = 0;

	public int ID = -1;
	public GameModes Mode;
	public string SceneName = string.Empty;
	public int Difficulty;
	public int CostInSkillPoints;
	public int AdventurePointsReward;
	public int RequiredAdventurePoints;
	public int MinStory1ModeSurvivedDays;
	public int MinSurvival1ModeSurvivedDays;
	public int MinStory2ModeSurvivedDays;
	public int MinSurvival2ModeSurvivedDays;
	public List<int> RequiredAdventuresList = new List<int>();
	public List<int> RequiredStoryModeQuestsList = new List<int>();
	public List<PlayerItemData> DefaultPlayerItemsList = new List<PlayerItemData>();
	/// <summary>
	/// When not empty, only items of these types can be crafted on the map.
	/// </summary>
	public HashSet<Item.Types> FixedRecipeTypesSet = new HashSet<Item.Types>();
	/// <summary>
	/// Most of each item (by ID), monster (by ID) and prefab (by name) spawned on the map.
	/// </summary>
	public Dictionary<int, int> ItemLimitations = new Dictionary<int, int>();
	public Dictionary<int, int> MonsterLimitations = new Dictionary<int, int>();
	public Dictionary<string, int> PrefabLimitations = new Dictionary<string, int>();
	/// <summary>
	/// Factors of the morale and satiation decrease periods; 0 leaves them as they are.
	/// </summary>
	public float MoraleDecreaseSpeedFactor;
	public float SatiationDecreaseSpeedFactor;

	/// <summary>
	/// A purchased map is open. Otherwise an adventure needs the adventure mode and every
	/// requirement met, and another map needs its game mode available.
	/// </summary>
	public bool IsLocked()
	{
		GlobalPlayerData data = GlobalPlayerData.S;
		if (data.IsMapPurchased(ID))
		{
			return false;
		}
		if (Mode != GameModes.ADVENTURE)
		{
			return !data.AvailableGameModes.Contains(Mode);
		}
		if (!data.AvailableGameModes.Contains(GameModes.ADVENTURE) || data.AdventurePoints < RequiredAdventurePoints ||
			data.MaxSurvivedDaysInStory1Mode < MinStory1ModeSurvivedDays || data.MaxSurvivedDaysInSurvival1Mode < MinSurvival1ModeSurvivedDays ||
			data.MaxSurvivedDaysInStory2Mode < MinStory2ModeSurvivedDays || data.MaxSurvivedDaysInSurvival2Mode < MinSurvival2ModeSurvivedDays)
		{
			return true;
		}
		for (int index = 0; index < RequiredAdventuresList.Count; index++)
		{
			if (!data.CompletedAdventureIDs.Contains(RequiredAdventuresList[index]))
			{
				return true;
			}
		}
		for (int index = 0; index < RequiredStoryModeQuestsList.Count; index++)
		{
			if (!data.WasStoryQuestEverCompleted(RequiredStoryModeQuestsList[index]))
			{
				return true;
			}
		}
		return false;
	}

	#region SERIALIZATION
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write((int)Mode);
		writer.Write(SceneName);
		writer.Write(Difficulty);
		writer.Write(CostInSkillPoints);
		writer.Write(AdventurePointsReward);
		writer.Write(RequiredAdventurePoints);
		writer.Write(MinStory1ModeSurvivedDays);
		writer.Write(MinSurvival1ModeSurvivedDays);
		writer.Write(MinStory2ModeSurvivedDays);
		writer.Write(MinSurvival2ModeSurvivedDays);
		DataLists.SaveInts(writer, RequiredAdventuresList);
		DataLists.SaveInts(writer, RequiredStoryModeQuestsList);
		DataLists.SaveItems(writer, DefaultPlayerItemsList);
		writer.Write(FixedRecipeTypesSet.Count);
		foreach (Item.Types type in FixedRecipeTypesSet)
		{
			writer.Write((int)type);
		}
		DataLists.SaveMap(writer, ItemLimitations);
		DataLists.SaveMap(writer, MonsterLimitations);
		writer.Write(PrefabLimitations.Count);
		foreach (KeyValuePair<string, int> pair in PrefabLimitations)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}
		writer.Write(MoraleDecreaseSpeedFactor);
		writer.Write(SatiationDecreaseSpeedFactor);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		Mode = (GameModes)reader.ReadInt32();
		SceneName = reader.ReadString();
		Difficulty = reader.ReadInt32();
		CostInSkillPoints = reader.ReadInt32();
		AdventurePointsReward = reader.ReadInt32();
		RequiredAdventurePoints = reader.ReadInt32();
		MinStory1ModeSurvivedDays = reader.ReadInt32();
		MinSurvival1ModeSurvivedDays = reader.ReadInt32();
		MinStory2ModeSurvivedDays = reader.ReadInt32();
		MinSurvival2ModeSurvivedDays = reader.ReadInt32();
		DataLists.LoadInts(reader, RequiredAdventuresList);
		DataLists.LoadInts(reader, RequiredStoryModeQuestsList);
		DataLists.LoadItems(reader, DefaultPlayerItemsList);
		FixedRecipeTypesSet.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			FixedRecipeTypesSet.Add((Item.Types)reader.ReadInt32());
		}
		DataLists.LoadMap(reader, ItemLimitations);
		DataLists.LoadMap(reader, MonsterLimitations);
		PrefabLimitations.Clear();
		count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			string prefab = reader.ReadString();
			PrefabLimitations[prefab] = reader.ReadInt32();
		}
		MoraleDecreaseSpeedFactor = reader.ReadSingle();
		SatiationDecreaseSpeedFactor = reader.ReadSingle();
	}
	#endregion
}
