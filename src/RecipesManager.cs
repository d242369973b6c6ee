using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// The recipes, by ID and by type, as a lazy singleton.
/// </summary>
public class RecipesManager : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<int, RecipeData> RecipesMap = new Dictionary<int, RecipeData>();
	public Dictionary<RecipeData.Types, BetterList<RecipeData>> TypeRecipesMap = new Dictionary<RecipeData.Types, BetterList<RecipeData>>();

	#region INSTANCE
	static RecipesManager instance = null;

	public static RecipesManager S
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
		instance = new RecipesManager();
		instance.LoadData();
	}
	#endregion

	public RecipeData this[int recipeID]
	{
		get
		{
			RecipeData recipe;
			return RecipesMap.TryGetValue(recipeID, out recipe) ? recipe : null;
		}
	}

	/// <summary>
	/// The first recipe that makes the item (of one of the types, when given), or null.
	/// </summary>
	public RecipeData FindRecipe(int resultingItemID, HashSet<RecipeData.Types> types = null)
	{
		foreach (KeyValuePair<int, RecipeData> pair in RecipesMap)
		{
			RecipeData recipe = pair.Value;
			if (recipe.ResultingItemID == resultingItemID && (types == null || types.Contains(recipe.Type)))
				return recipe;
		}
		return null;
	}

	/// <summary>
	/// Adds to the list every recipe that makes the item (of one of the types, when given).
	/// </summary>
	public void FindRecipes(int resultingItemID, HashSet<RecipeData.Types> types, ref BetterList<RecipeData> recipesList)
	{
		foreach (KeyValuePair<int, RecipeData> pair in RecipesMap)
		{
			RecipeData recipe = pair.Value;
			if (recipe.ResultingItemID == resultingItemID && (types == null || types.Contains(recipe.Type)))
				recipesList.Add(recipe);
		}
	}

	/// <summary>
	/// Of the recipes the player may use, the first whose ingredients he has, else the first; null
	/// when he may use none.
	/// </summary>
	public RecipeData SelectOptimalRecipe(ref BetterList<RecipeData> recipesList)
	{
		Player player = GameClient.player;
		RecipeData accessibleRecipe = null;
		for (int index = 0; index < recipesList.size; index++)
		{
			RecipeData recipe = recipesList[index];
			if (!player.CanPlayerAccessRecipe(recipe))
				continue;

			bool bCollectibleIsExtension;
			if (player.DoesPlayerHaveEnoughCollectiblesForPurchase(null, recipe, out bCollectibleIsExtension))
				return recipe;

			if (accessibleRecipe == null)
				accessibleRecipe = recipe;
		}
		return accessibleRecipe;
	}

	public int GetHiddenRecipesCount()
	{
		int count = 0;
		foreach (KeyValuePair<int, RecipeData> pair in RecipesMap)
		{
			if (pair.Value.IsHidden)
				count++;
		}
		return count;
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.RecipesData, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(RecipesMap.Count);
		foreach (KeyValuePair<int, RecipeData> pair in RecipesMap)
		{
			pair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared before reading so a reload replaces the data instead of adding to it.
		RecipesMap.Clear();
		TypeRecipesMap.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			RecipeData recipe = new RecipeData();
			recipe.Load(reader);
			RecipesMap[recipe.ID] = recipe;

			BetterList<RecipeData> typeRecipes;
			if (!TypeRecipesMap.TryGetValue(recipe.Type, out typeRecipes))
			{
				typeRecipes = new BetterList<RecipeData>();
				TypeRecipesMap.Add(recipe.Type, typeRecipes);
			}
			typeRecipes.Add(recipe);
		}
	}
	#endregion
}
