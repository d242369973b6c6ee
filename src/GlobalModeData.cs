/*
 * Holds per-mode progress: the selected character, per-container purchase counts and two recipe ID
 * sets. It writes these as a version byte followed by length-prefixed collections. Load accepts
 * older layouts by checking the stored version before each optional block.
 */
using System.Collections.Generic;
using System.IO;
using Shared;

public class GlobalModeData : ISerializable
{
	private const int DEPRECATED_DATA_VERSION = 1;
	private const int VERSION_1 = 2;
	public int CurrentCharacterID;
	public Dictionary<int, int> PurchasedForSkillPointsContainersMap = new Dictionary<int, int>();
	public HashSet<int> LearnedRecipesIDs = new HashSet<int>();
	public HashSet<int> FavouriteRecipeIDs = new HashSet<int>();

	/// <summary>
	/// Always written as 2; Load reads CurrentCharacterID only when the stored byte is at least 2,
	/// and the purchase map only when it is at least 1.
	/// </summary>
	private byte version = VERSION_1;

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);

		writer.Write(CurrentCharacterID);

		writer.Write(PurchasedForSkillPointsContainersMap.Count);
		foreach(KeyValuePair<int, int> pair in PurchasedForSkillPointsContainersMap)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}

		writer.Write(LearnedRecipesIDs.Count);
		foreach(int id in LearnedRecipesIDs)
		{
			writer.Write(id);
		}

		writer.Write(FavouriteRecipeIDs.Count);
		foreach (int id in FavouriteRecipeIDs)
		{
			writer.Write(id);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		if (loadedVersion >= VERSION_1)
		{
			CurrentCharacterID = reader.ReadInt32();
		}

		if (loadedVersion >= DEPRECATED_DATA_VERSION)
		{
			PurchasedForSkillPointsContainersMap.Clear();
			int purchaseCountsCount = reader.ReadInt32();
			for (int countIndex = 0; countIndex < purchaseCountsCount; countIndex++)
			{
				int ID = reader.ReadInt32();
				int count = reader.ReadInt32();
				// When an ID repeats in the stream, the first count read is kept.
				if (!PurchasedForSkillPointsContainersMap.ContainsKey(ID))
				{
					PurchasedForSkillPointsContainersMap.Add(ID, count);
				}
			}
		}

		// Recipe sets are read for every version, and repeated IDs collapse into one entry.
		LearnedRecipesIDs.Clear();
		int recipesCount = reader.ReadInt32();
		for (int index = 0; index < recipesCount; index++)
		{
			int ID = reader.ReadInt32();
			LearnedRecipesIDs.Add(ID);
		}

		FavouriteRecipeIDs.Clear();
		int favouriteRecipesCount = reader.ReadInt32();
		for (int index = 0; index < favouriteRecipesCount; index++)
		{
			int ID = reader.ReadInt32();
			FavouriteRecipeIDs.Add(ID);
		}
	}
}
