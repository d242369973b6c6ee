using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// A recipe: the ingredients (item ID, amount) that make Amount of the resulting item, where
/// (Type: by hand, at a fire, a bench ...) and how long it takes, and when the player may use it.
/// </summary>
public class RecipeData : ISerializable
{
	private byte version = 0;

	public int ID = -1;
	public Types Type = Types.DEFAULT;
	public int ResultingItemID = -1;
	public int Amount = 1;
	public float BaseCraftTime = 0f;	// Seconds; 0 crafts at once
	public int IngredientsRecoveryProbability = 0;	// Percent of the ingredients a cancelled craft gives back
	public bool IsAvailableByDefault = true;
	public bool IsHidden = false;	// A secret recipe, found by research or books
	public bool IsBonusRecipe = false;
	public bool IsResearch = false;	// Its ingredients are only looked at, not spent
	public bool IsQTESupported = false;
	public List<int> LinkedQuestIDs = new List<int>();
	public Dictionary<int, int> RequiredIngredientsMap = new Dictionary<int, int>();
	public HashSet<GameModes> SupportedGameModes = new HashSet<GameModes>();

	/// <summary>
	/// DEFAULT comes first: ShopWindow takes a Types field left unset as DEFAULT (nothing to report).
	/// </summary>
	public enum Types
	{
		DEFAULT,
		NONE,
		CAMPFIRE,
		FIREPLACE,
		STOVE,
		FUMATORY,
		POT_STILL,
		WORKBENCH,
		METAL_WORKBENCH,
		ANVIL,
		CONSTRUCTION,
		PUDDLE,
		UNDEFINED,
		UNKNOWN
	}

	public float ActualCraftTime
	{
		get { return BaseCraftTime; }
	}

	public bool IsBlockingCraft
	{
		get { return IsBlockingCraftType(Type); }
	}

	/// <summary>
	/// Crafts the player makes with his own hands hold him in place; fires and stills work alone.
	/// </summary>
	public static bool IsBlockingCraftType(Types type)
	{
		return type != Types.CAMPFIRE && type != Types.FIREPLACE && type != Types.STOVE &&
			type != Types.FUMATORY && type != Types.POT_STILL;
	}

	/// <summary>
	/// The colour of the name of the construction a recipe needs: white for none.
	/// </summary>
	public static Color GetColor(Types type)
	{
		switch (type)
		{
			case Types.NONE:
			case Types.DEFAULT:
			case Types.CONSTRUCTION:
			case Types.UNDEFINED:
			case Types.UNKNOWN:
				return Color.white;
		}
		return Color.yellow;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ID);
		writer.Write((int)Type);
		writer.Write(ResultingItemID);
		writer.Write(Amount);
		writer.Write(BaseCraftTime);
		writer.Write(IngredientsRecoveryProbability);
		writer.Write(IsAvailableByDefault);
		writer.Write(IsHidden);
		writer.Write(IsBonusRecipe);
		writer.Write(IsResearch);
		writer.Write(IsQTESupported);
		DataLists.SaveInts(writer, LinkedQuestIDs);
		DataLists.SaveMap(writer, RequiredIngredientsMap);
		DataLists.SaveModes(writer, SupportedGameModes);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		ID = reader.ReadInt32();
		Type = (Types)reader.ReadInt32();
		ResultingItemID = reader.ReadInt32();
		Amount = reader.ReadInt32();
		BaseCraftTime = reader.ReadSingle();
		IngredientsRecoveryProbability = reader.ReadInt32();
		IsAvailableByDefault = reader.ReadBoolean();
		IsHidden = reader.ReadBoolean();
		IsBonusRecipe = reader.ReadBoolean();
		IsResearch = reader.ReadBoolean();
		IsQTESupported = reader.ReadBoolean();
		DataLists.LoadInts(reader, LinkedQuestIDs);
		DataLists.LoadMap(reader, RequiredIngredientsMap);
		DataLists.LoadModes(reader, SupportedGameModes);
	}
}
