/*
 * Keeps gameplay counters at three scopes (per day, current playthrough and all-time), plus six
 * maps that count events per integer ID. Register methods bump a map entry and, for killed mobs
 * and broken gear, the matching scalar counters. ResetDayStatistics and Reset zero the shorter
 * scopes. Save writes a version byte, the six map sizes, the map entries, then the scalars in a
 * fixed order; Load reads them back in that order and skips fields absent from older versions.
 * PrintStatistics logs the maps as readable text.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using Shared;

/// <summary>
/// 
/// Container with tracked statistics at specific playthrough
/// </summary>
public class PlayerStats : ISerializable
{
	/// <summary>
	/// ResetDayStatistics zeroes exactly these ten per-day fields.
	/// </summary>
	public int CollectedSkillPointsPerDay;
	public int ConstructionsBuiltPerDay;
	public int CraftedItemsPerDay;
	public int DestroyedInteractiveBushesPerDay;
	public int DestroyedInteractiveGrassPerDay;
	public int DestroyedInteractiveMushroomsPerDay;
	public int DestroyedInteractiveStonesPerDay;
	public int DestroyedInteractiveTreesPerDay;
	/// <summary>
	/// Within this class, RegisterKilledMob is the only method that increments a per-day counter,
	/// and this is the counter it increments; the other per-day fields change here only through the
	/// reset methods and Load.
	/// </summary>
	public int KilledMobsPerDay;
	public float TravelledDistancePerDay;
	//
	public int CurrentPlaythroughSkillsPoints;
	public int CurrentPlaythroughConstructionsBuilt;
	public int CurrentPlaythroughCraftedItems;
	public int CurrentPlaythroughDestroyedInteractiveBushes;
	public int CurrentPlaythroughDestroyedInteractiveGrass;
	public int CurrentPlaythroughDestroyedInteractiveMushrooms;
	public int CurrentPlaythroughDestroyedInteractiveStones;
	public int CurrentPlaythroughDestroyedInteractiveTrees;
	public int CurrentPlaythroughKilledMobs;
	public float CurrentPlaythroughTravelledDistance;
	//
	public int GameSessionsCount;
	/// <summary>
	/// Neither reset method touches these totals. Within this class, only Load and the killed-mob
	/// and broken-gear Register methods change them.
	/// </summary>
	public int InteractiveObjectHitsCount;
	public int SurvivedDaysRecord;
	public int ThrowableWeaponsUsageCount;
	public int TotalBrokenArmorsCount;
	public int TotalBrokenWeaponsCount;
	public int TotalChoppedTrees;
	public int TotalCollectedSkillPoints;
	public int TotalConstructionsBuilt;
	public int TotalCraftedItems;
	public int TotalCrushedRocks;
	public int TotalDeathsCount;
	public int TotalDestroyedBushes;
	public int TotalDestroyedMushrooms;
	public int TotalFoundItems;
	public int TotalGrassPicked;
	public int TotalHeadshotsCount;
	public int TotalInsanitySeizuresCount;
	public int TotalViralInfectionsCount;
	public int TotalItemsFedToCampfire;
	public int TotalMobsKilled;
	public int TotalSleepHours;
	public int TotalThrownAwayItems;
	public int TotalUsedItems;
	public int TotalCompletedMainTasks;
	public int TotalCompletedOptionalTasks;
	public int TotalAchievements;
	public int TotalBackstabsCount;
	public int TotalCaughtFishCount;
	public int TotalTeleportationsCount;
	//
	public long TotalPickedItemsWeight;
	public float MaxInflictedDamage;
	public float MaxTakenDamage;
	public float TotalGameTime;
	public float TotalInflictedDamage;
	public float TotalSustainedDamage;
	public float TravelledDistance;
	//
	private Dictionary<int, int> KilledMobsMap = new Dictionary<int, int>();
	private Dictionary<int, int> PickedItemsMap = new Dictionary<int, int>();
	private Dictionary<int, int> PickedWeaponsMap = new Dictionary<int, int>();
	private Dictionary<int, int> BrokenArmorMap = new Dictionary<int, int>();
	private Dictionary<int, int> BrokenWeaponsMap = new Dictionary<int, int>();
	private Dictionary<int, int> UsedItemsMap = new Dictionary<int, int>();
	//
	private byte version = 6;
	
	public PlayerStats()
	{
	}	
	
	public void ResetDayStatistics()
	{
		CollectedSkillPointsPerDay = 0;
		ConstructionsBuiltPerDay = 0;
		CraftedItemsPerDay = 0;
		DestroyedInteractiveBushesPerDay = 0;
		DestroyedInteractiveGrassPerDay = 0;
		DestroyedInteractiveMushroomsPerDay = 0;
		DestroyedInteractiveStonesPerDay = 0;
		DestroyedInteractiveTreesPerDay = 0;
		KilledMobsPerDay = 0;
		TravelledDistancePerDay = 0;
	}
	
	/// <summary>
	/// Reset clears the day scope first, then the ten playthrough counters; totals and the six maps
	/// keep their values.
	/// </summary>
	public void Reset()
	{
		ResetDayStatistics();
		
		CurrentPlaythroughSkillsPoints = 0;
		CurrentPlaythroughConstructionsBuilt = 0;
		CurrentPlaythroughCraftedItems = 0;
		CurrentPlaythroughDestroyedInteractiveBushes = 0;
		CurrentPlaythroughDestroyedInteractiveGrass = 0;
		CurrentPlaythroughDestroyedInteractiveMushrooms = 0;
		CurrentPlaythroughDestroyedInteractiveStones = 0;
		CurrentPlaythroughDestroyedInteractiveTrees = 0;
		CurrentPlaythroughKilledMobs = 0;
		CurrentPlaythroughTravelledDistance = 0;
	}
	
	/// <summary>
	/// TryGetValue lets an unknown ID return 0 instead of throwing. For example, after two calls to
	/// RegisterKilledMob(7), GetMobKillsCount(7) returns 2 and GetMobKillsCount(8) returns 0.
	/// </summary>
	public int GetMobKillsCount(int ID)
	{
		int res = 0;
		return KilledMobsMap.TryGetValue(ID, out res) ? res : 0;
	}
	
	public int GetPickedItemsCount(int ID)
	{
		int res = 0;
		return PickedItemsMap.TryGetValue(ID, out res) ? res : 0;
	}
	
	public int GetPickedWeaponsCount(int ID)
	{
		int res = 0;
		return PickedWeaponsMap.TryGetValue(ID, out res) ? res : 0;
	}
	
	public int GetBrokenArmorCount(int ID)
	{
		int res = 0;
		return BrokenArmorMap.TryGetValue(ID, out res) ? res : 0;
	}
	
	public int GetBrokenWeaponsCount(int ID)
	{
		int res = 0;
		return BrokenWeaponsMap.TryGetValue(ID, out res) ? res : 0;
	}
	
	public int GetUsedItemsCount(int ID)
	{
		int res = 0;
		return UsedItemsMap.TryGetValue(ID, out res) ? res : 0;
	}
	
	/// <summary>
	/// Becomes true once any ID has been registered, or once Load has stored any pair with a
	/// positive key.
	/// </summary>
	public bool WasAnyMobKilled()
	{
		return KilledMobsMap.Count > 0;
	}
	
	public bool WasAnyItemPicked()
	{
		return PickedItemsMap.Count > 0;
	}
	
	public bool WasAnyWeaponPicked()
	{
		return PickedWeaponsMap.Count > 0;
	}
	
	public bool WasAnyArmorBroken()
	{
		return BrokenArmorMap.Count > 0;
	}
	
	public bool WasAnyWeaponBroken()
	{
		return BrokenWeaponsMap.Count > 0;
	}
	
	public bool WasAnyItemUsed()
	{
		return UsedItemsMap.Count > 0;
	}
	
	public void RegisterKilledMob(int ID)
	{
		// A negative ID is ignored entirely, so no counter moves; zero is accepted.
		if (ID < 0) return;
		
		// The first registration inserts 1 and later ones increment in place, so two calls with ID
		// 5 leave the entry at 2.
		if (KilledMobsMap.ContainsKey(ID)){
			++KilledMobsMap[ID];
		}
		else {
			KilledMobsMap.Add(ID, 1);
		}
		
		// Each accepted kill also raises the per-day, playthrough and all-time kill counters by
		// one.
		++KilledMobsPerDay;
		++CurrentPlaythroughKilledMobs;
		++TotalMobsKilled;
	}
	
	/// <summary>
	/// Unlike RegisterKilledMob, this updates only its map; no scalar counter changes.
	/// </summary>
	public void RegisterPickedItem(int ID)
	{
		if (ID < 0) return;
		
		if (PickedItemsMap.ContainsKey(ID)){
			++PickedItemsMap[ID];
		}
		else {
			PickedItemsMap.Add(ID, 1);
		}
	}
	
	public void RegisterPickedWeapon(int ID)
	{
		if (ID < 0) return;
		
		if (PickedWeaponsMap.ContainsKey(ID)){
			++PickedWeaponsMap[ID];
		}
		else {
			PickedWeaponsMap.Add(ID, 1);
		}
	}
	
	public void RegisterBrokenArmor(int ID)
	{
		if (ID < 0) return;
		
		if (BrokenArmorMap.ContainsKey(ID)){
			++BrokenArmorMap[ID];
		}
		else {
			BrokenArmorMap.Add(ID, 1);
		}
		
		// Broken armor raises only the all-time total; no per-day or playthrough counter changes.
		++TotalBrokenArmorsCount;
	}

	public void RegisterBrokenWeapons(int ID)
	{
		if (ID < 0) return;
		
		if (BrokenWeaponsMap.ContainsKey(ID)){
			++BrokenWeaponsMap[ID];
		}
		else {
			BrokenWeaponsMap.Add(ID, 1);
		}
		
		// As with armor, only the all-time total moves besides the map.
		++TotalBrokenWeaponsCount;
	}
	
	/// <summary>
	/// Used items are counted only in the map; TotalUsedItems is left unchanged here.
	/// </summary>
	public void RegisterUsedItem(int ID)
	{
		if (ID < 0) return;
		
		if (UsedItemsMap.ContainsKey(ID)){
			++UsedItemsMap[ID];
		}
		else {
			UsedItemsMap.Add(ID, 1);
		}
	}
	
	/// <summary>
	/// Save and Load must agree on this order exactly. Moving or inserting a write here without the
	/// same change in Load shifts every later field.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		
		// All six sizes are written before any entries, so Load knows each loop's length before
		// reading pairs.
		writer.Write(KilledMobsMap.Count);
		writer.Write(PickedItemsMap.Count);
		writer.Write(PickedWeaponsMap.Count);
		writer.Write(BrokenArmorMap.Count);
		writer.Write(BrokenWeaponsMap.Count);
		writer.Write(UsedItemsMap.Count);
		
		// Entries follow Dictionary enumeration order; Load does not depend on that order because
		// it adds each pair by its key.
		foreach (KeyValuePair<int, int> kvp in KilledMobsMap)
		{
			writer.Write(kvp.Key);
			writer.Write(kvp.Value);
		}
		
		foreach (KeyValuePair<int, int> kvp in PickedItemsMap)
		{
			writer.Write(kvp.Key);
			writer.Write(kvp.Value);
		}
		
		foreach (KeyValuePair<int, int> kvp in PickedWeaponsMap)
		{
			writer.Write(kvp.Key);
			writer.Write(kvp.Value);
		}
		
		foreach (KeyValuePair<int, int> kvp in BrokenArmorMap)
		{
			writer.Write(kvp.Key);
			writer.Write(kvp.Value);
		}
		
		foreach (KeyValuePair<int, int> kvp in BrokenWeaponsMap)
		{
			writer.Write(kvp.Key);
			writer.Write(kvp.Value);
		}
		
		foreach (KeyValuePair<int, int> kvp in UsedItemsMap)
		{
			writer.Write(kvp.Key);
			writer.Write(kvp.Value);
		}		
		
		// Per day metrics
		writer.Write(CollectedSkillPointsPerDay);		
		writer.Write(ConstructionsBuiltPerDay);		
		writer.Write(CraftedItemsPerDay);		
		writer.Write(DestroyedInteractiveBushesPerDay);		
		writer.Write(DestroyedInteractiveGrassPerDay);		
		writer.Write(DestroyedInteractiveMushroomsPerDay);		
		writer.Write(DestroyedInteractiveStonesPerDay);		
		writer.Write(DestroyedInteractiveTreesPerDay);		
		writer.Write(KilledMobsPerDay);		
		writer.Write(TravelledDistancePerDay);		
		//
		writer.Write(CurrentPlaythroughSkillsPoints);		
		writer.Write(CurrentPlaythroughConstructionsBuilt);		
		writer.Write(CurrentPlaythroughCraftedItems);		
		writer.Write(CurrentPlaythroughDestroyedInteractiveBushes);		
		writer.Write(CurrentPlaythroughDestroyedInteractiveGrass);		
		writer.Write(CurrentPlaythroughDestroyedInteractiveMushrooms);
		writer.Write(CurrentPlaythroughDestroyedInteractiveStones);
		writer.Write(CurrentPlaythroughDestroyedInteractiveTrees);
		writer.Write(CurrentPlaythroughKilledMobs);
		writer.Write(CurrentPlaythroughTravelledDistance);		
		//
		writer.Write(GameSessionsCount);		
		writer.Write(InteractiveObjectHitsCount);		
		writer.Write(SurvivedDaysRecord);		
		writer.Write(ThrowableWeaponsUsageCount);		
		writer.Write(TotalBrokenArmorsCount);		
		writer.Write(TotalBrokenWeaponsCount);		
		writer.Write(TotalChoppedTrees);		
		writer.Write(TotalCollectedSkillPoints);		
		writer.Write(TotalConstructionsBuilt);		
		writer.Write(TotalCraftedItems);		
		writer.Write(TotalCrushedRocks);		
		writer.Write(TotalDeathsCount);		
		writer.Write(TotalDestroyedBushes);		
		writer.Write(TotalDestroyedMushrooms);		
		writer.Write(TotalFoundItems);		
		writer.Write(TotalGrassPicked);		
		writer.Write(TotalHeadshotsCount);		
		writer.Write(TotalInsanitySeizuresCount);		
		// This slot sits between insanity seizures and campfire items; Load reads it only from
		// version 5 streams.
		writer.Write(TotalViralInfectionsCount);		
		writer.Write(TotalItemsFedToCampfire);		
		writer.Write(TotalMobsKilled);		
		writer.Write(TotalSleepHours);		
		writer.Write(TotalThrownAwayItems);		
		writer.Write(TotalUsedItems);		
		// Load skips one extra Int64 right after this value when reading version 0 streams.
		writer.Write(TotalPickedItemsWeight);
		writer.Write(MaxInflictedDamage);
		writer.Write(MaxTakenDamage);
		writer.Write(TotalGameTime);
		writer.Write(TotalInflictedDamage);
		writer.Write(TotalSustainedDamage);
		writer.Write(TravelledDistance);	
		//	
		writer.Write(TotalCompletedMainTasks);	
		writer.Write(TotalCompletedOptionalTasks);	
		writer.Write(TotalAchievements);
		writer.Write(TotalBackstabsCount);
		writer.Write(TotalCaughtFishCount);
		writer.Write(TotalTeleportationsCount);
	}

	/// <summary>
	/// Load adds pairs to the maps without clearing them, so it expects empty maps; a key already
	/// present makes Dictionary.Add throw. The scalar fields are simply overwritten.
	/// </summary>
	public void Load(BinaryReader reader)
	{
		// The stream's own version byte, not the field, decides which optional values are read;
		// for a version 6 stream every conditional read runs.
		byte version = reader.ReadByte();
		
		int killedMobsCount = reader.ReadInt32();
		int pickedItemsCount = reader.ReadInt32();
		int pickedWeaponsCount = reader.ReadInt32();
		int brokenArmorCount = reader.ReadInt32();
		int brokenWeaponsCount = reader.ReadInt32();
		// Streams older than version 4 carry only five sizes and no used-items entries, so
		// UsedItemsMap receives nothing.
		int usedItemsCount = version >= 4 ? reader.ReadInt32() : 0;
		
		for (int i = 0; i < killedMobsCount; i++){
			int key = reader.ReadInt32();
			int val = reader.ReadInt32();
			
			// A pair whose key is 0 or less is still read, so the next pair stays aligned, but it
			// is not stored; a count recorded under ID 0 is therefore not restored.
			if (key > 0) KilledMobsMap.Add(key, val);
		}
		
		for (int i = 0; i < pickedItemsCount; i++){
			int key = reader.ReadInt32();
			int val = reader.ReadInt32();
			
			if (key > 0) PickedItemsMap.Add(key, val);
		}
		
		for (int i = 0; i < pickedWeaponsCount; i++){
			int key = reader.ReadInt32();
			int val = reader.ReadInt32();
			
			if (key > 0) PickedWeaponsMap.Add(key, val);
		}
		
		for (int i = 0; i < brokenArmorCount; i++){
			int key = reader.ReadInt32();
			int val = reader.ReadInt32();
			
			if (key > 0) BrokenArmorMap.Add(key, val);
		}
		
		for (int i = 0; i < brokenWeaponsCount; i++){
			int key = reader.ReadInt32();
			int val = reader.ReadInt32();
			
			if (key > 0) BrokenWeaponsMap.Add(key, val);
		}
		
		for (int i = 0; i < usedItemsCount; i++){
			int key = reader.ReadInt32();
			int val = reader.ReadInt32();
			
			if (key > 0) UsedItemsMap.Add(key, val);
		}
		
		CollectedSkillPointsPerDay = reader.ReadInt32();		
		ConstructionsBuiltPerDay = reader.ReadInt32();		
		CraftedItemsPerDay = reader.ReadInt32();		
		DestroyedInteractiveBushesPerDay = reader.ReadInt32();		
		DestroyedInteractiveGrassPerDay = reader.ReadInt32();		
		DestroyedInteractiveMushroomsPerDay = reader.ReadInt32();		
		DestroyedInteractiveStonesPerDay = reader.ReadInt32();		
		DestroyedInteractiveTreesPerDay = reader.ReadInt32();		
		KilledMobsPerDay = reader.ReadInt32();		
		TravelledDistancePerDay = reader.ReadSingle();		
		//
		CurrentPlaythroughSkillsPoints = reader.ReadInt32();		
		CurrentPlaythroughConstructionsBuilt = reader.ReadInt32();		
		CurrentPlaythroughCraftedItems = reader.ReadInt32();		
		CurrentPlaythroughDestroyedInteractiveBushes = reader.ReadInt32();		
		CurrentPlaythroughDestroyedInteractiveGrass = reader.ReadInt32();		
		CurrentPlaythroughDestroyedInteractiveMushrooms = reader.ReadInt32();
		CurrentPlaythroughDestroyedInteractiveStones = reader.ReadInt32();
		CurrentPlaythroughDestroyedInteractiveTrees = reader.ReadInt32();
		CurrentPlaythroughKilledMobs = reader.ReadInt32();
		CurrentPlaythroughTravelledDistance = reader.ReadSingle();		
		//
		GameSessionsCount = reader.ReadInt32();		
		InteractiveObjectHitsCount = reader.ReadInt32();		
		SurvivedDaysRecord = reader.ReadInt32();		
		ThrowableWeaponsUsageCount = reader.ReadInt32();		
		TotalBrokenArmorsCount = reader.ReadInt32();		
		TotalBrokenWeaponsCount = reader.ReadInt32();		
		TotalChoppedTrees = reader.ReadInt32();		
		TotalCollectedSkillPoints = reader.ReadInt32();		
		TotalConstructionsBuilt = reader.ReadInt32();		
		TotalCraftedItems = reader.ReadInt32();		
		TotalCrushedRocks = reader.ReadInt32();		
		TotalDeathsCount = reader.ReadInt32();		
		TotalDestroyedBushes = reader.ReadInt32();		
		TotalDestroyedMushrooms = reader.ReadInt32();		
		TotalFoundItems = reader.ReadInt32();		
		TotalGrassPicked = reader.ReadInt32();		
		TotalHeadshotsCount = reader.ReadInt32();		
		TotalInsanitySeizuresCount = reader.ReadInt32();
		// For streams older than version 5 this field keeps its current value, and the next read
		// is TotalItemsFedToCampfire.
		if (version >= 5) {
			TotalViralInfectionsCount = reader.ReadInt32();
		}
		TotalItemsFedToCampfire = reader.ReadInt32();		
		TotalMobsKilled = reader.ReadInt32();		
		TotalSleepHours = reader.ReadInt32();		
		TotalThrownAwayItems = reader.ReadInt32();		
		TotalUsedItems = reader.ReadInt32();		
		TotalPickedItemsWeight = reader.ReadInt64();	
		// Version 0 streams hold one more Int64 here; it is read and discarded so that the next
		// read lands on MaxInflictedDamage.
		if (version < 1) {
			reader.ReadInt64();
		}
		//
		MaxInflictedDamage = reader.ReadSingle();
		MaxTakenDamage = reader.ReadSingle();
		TotalGameTime = reader.ReadSingle();
		TotalInflictedDamage = reader.ReadSingle();
		TotalSustainedDamage = reader.ReadSingle();
		TravelledDistance = reader.ReadSingle();	
		//
		TotalCompletedMainTasks = reader.ReadInt32();	
		TotalCompletedOptionalTasks = reader.ReadInt32();	
		TotalAchievements = reader.ReadInt32();	
		// Each tail field is gated by its own version. A version 3 stream, for example, yields
		// backstabs and fish, while TotalTeleportationsCount keeps its current value.
		if (version >= 2) {
			TotalBackstabsCount = reader.ReadInt32();
		}
		if (version >= 3) {
			TotalCaughtFishCount = reader.ReadInt32();
		}
		if (version >= 6) {
			TotalTeleportationsCount = reader.ReadInt32();
		}
	}
	
	/// <summary>
	/// Debug only below
	/// </summary>
	///
	public void PrintStatistics()
	{
		// Builds one multi-line string with a heading and a numbered list for each non-empty map,
		// and numbering restarts at 1 in each section.
		string lines = string.Empty;
		
		if (WasAnyMobKilled()){
			lines += "Killed mobs:\n";
			int counter = 1;
			
			foreach (KeyValuePair<int, int> kvp in KilledMobsMap)
			{
				// Mob keys are looked up through MobIdentifiers, and the other five maps use
				// ItemIdentifiers; each line ends with "x" and the count.
				lines += counter + ". " + MobIdentifiers.S.GetValue(kvp.Key) + " x" + kvp.Value + "\n";
				++counter;
			}
		}
		
		if (WasAnyItemPicked()){
			lines += "Picked items:\n";
			int counter2 = 1;
			
			foreach (KeyValuePair<int, int> kvp in PickedItemsMap)
			{
                lines += counter2 + ". " + ItemIdentifiers.S.GetValue(kvp.Key) + " x" + kvp.Value + "\n";
				++counter2;
			}
		}
		
		if (WasAnyWeaponPicked()){
			lines += "Picked weapons:\n";
			int counter3 = 1;
			
			foreach (KeyValuePair<int, int> kvp in PickedWeaponsMap)
			{
                lines += counter3 + ". " + ItemIdentifiers.S.GetValue(kvp.Key) + " x" + kvp.Value + "\n";
				++counter3;
			}
		}
		
		if (WasAnyArmorBroken()){
			lines += "Broken armor:\n";
			int counter3 = 1;
			
			foreach (KeyValuePair<int, int> kvp in BrokenArmorMap)
			{
                lines += counter3 + ". " + ItemIdentifiers.S.GetValue(kvp.Key) + " x" + kvp.Value + "\n";
				++counter3;
			}
		}
		
		if (WasAnyWeaponBroken()){
			lines += "Broken weapons:\n";
			int counter4 = 1;
			
			foreach (KeyValuePair<int, int> kvp in BrokenWeaponsMap)
			{
                lines += counter4 + ". " + ItemIdentifiers.S.GetValue(kvp.Key) + " x" + kvp.Value + "\n";
				++counter4;
			}
		}

		if (WasAnyItemUsed()){
			lines += "Used items:\n";
			int counter = 1;
			
			foreach (KeyValuePair<int, int> kvp in UsedItemsMap)
			{
                lines += counter + ". " + ItemIdentifiers.S.GetValue(kvp.Key) + " x" + kvp.Value + "\n";
				++counter;
			}
		}
		
		// When all six maps are empty nothing was appended, so the placeholder text is logged
		// instead of an empty string.
		if (lines.Length == 0) lines = "* No data";
		
		Debug.Log(lines);
	}
}
