/*
 * A book inventory item: its read and forced flags, virtual flag, skill points, linked recipe IDs
 * and series data are copied on clone and written after the base item data and a version byte. The
 * static IsValidSeriesPartIndex checks a series index against the book looked up by ID among the
 * shop items.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A book: reading it can teach recipes (LinkedRecipeIDs) and give skill points. A virtual book is only
/// crafted for its effect; books of a series come part after part.
/// </summary>
[Serializable]
public class BookItem : Item
{
	private byte innerVersion = 0;

	public bool IsRead = false;
	public bool IsForced = false;	// Shown at once when received
	public bool IsVirtual = false;
	public int SkillPoints = 0;
	public List<int> LinkedRecipeIDs = new List<int>();
	public bool IsPartOfSeries = false;
	public int SeriesPartsCount = 0;
	public int CurrentSeriesIndex = 0;
	public int RequiredBookID = -1;

	public BookItem():base()
	{
	}

	public BookItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		BookItem newItem = new BookItem();

		newItem.IsRead = IsRead;
		newItem.IsForced = IsForced;
		newItem.IsVirtual = IsVirtual;
		newItem.SkillPoints = SkillPoints;
		// The IDs are added to the new item's own list, so changing one book's recipes leaves the
		// other's alone.
		newItem.LinkedRecipeIDs.AddRange(LinkedRecipeIDs);
		newItem.IsPartOfSeries = IsPartOfSeries;
		newItem.SeriesPartsCount = SeriesPartsCount;
		newItem.CurrentSeriesIndex = CurrentSeriesIndex;
		newItem.RequiredBookID = RequiredBookID;

		return newItem;
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
		AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
	}

	/// <summary>
	/// Whether the book (by ID) has a series part of this index.
	/// </summary>
	public static bool IsValidSeriesPartIndex(int bookID, int seriesIndex)
	{
		// A missing ID, or an item that is not a book, gives false.
		BookItem book = ShopsManager.S.GetAnyShopItem(bookID) as BookItem;
		// Valid indexes run from 0 to SeriesPartsCount minus 1: with 3 parts, indexes 0 to 2 pass
		// and 3 fails.
		return book != null && seriesIndex >= 0 && seriesIndex < book.SeriesPartsCount;
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);

		writer.Write(innerVersion);

		writer.Write(IsRead);
		writer.Write(IsForced);
		writer.Write(IsVirtual);
		writer.Write(SkillPoints);
		// The count is written before the IDs so Load knows how many to read.
		writer.Write(LinkedRecipeIDs.Count);
		for (int index = 0; index < LinkedRecipeIDs.Count; index++)
			writer.Write(LinkedRecipeIDs[index]);
		writer.Write(IsPartOfSeries);
		writer.Write(SeriesPartsCount);
		writer.Write(CurrentSeriesIndex);
		writer.Write(RequiredBookID);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);

		byte version = reader.ReadByte();

		IsRead = reader.ReadBoolean();
		IsForced = reader.ReadBoolean();
		IsVirtual = reader.ReadBoolean();
		SkillPoints = reader.ReadInt32();
		// Cleared first so loading into an existing book replaces its recipe IDs rather than
		// appending to them.
		LinkedRecipeIDs.Clear();
		int linkedRecipeIDsCount = reader.ReadInt32();
		for (int index = 0; index < linkedRecipeIDsCount; index++)
			LinkedRecipeIDs.Add(reader.ReadInt32());
		IsPartOfSeries = reader.ReadBoolean();
		SeriesPartsCount = reader.ReadInt32();
		CurrentSeriesIndex = reader.ReadInt32();
		RequiredBookID = reader.ReadInt32();
	}
}
