/*
 * Builds the world data tables and writes each one out through Program. It covers creatures, mob
 * groups, spawn zones, per-map spawners, the anomaly generator, its properties and the property
 * graph. The ID name tables are written first, then the data keyed by those IDs. Small helpers
 * build the spawn entries and spawners. MapSpawners turns a list of spawners into a loaded
 * MasterSpawner.
 */
using System.Collections.Generic;
using System.IO;
using Anomalies;
using Debuffs;
using UnityEngine;

namespace DataMaker
{
	/// <summary>
	/// Creatures, spawn zones and an anomaly field.
	/// </summary>
	public static class WorldTables
	{
		public static void Write()
		{
			// Each ID table goes out under its own storage name, from the matching Ids table.
			Program.WriteIds<MobIdentifiers>(StorageNames.MobIDs, Ids.Mobs);
			Program.WriteIds<MobTypeIdentifiers>(StorageNames.MobTypeIDs, Ids.MobTypes);
			Program.WriteIds<MobGroupIndentifiers>(StorageNames.MobGroupIDs, Ids.MobGroups);
			Program.WriteIds<SpawnZoneIdentifiers>(StorageNames.SpawnZoneIDs, Ids.SpawnZones);
			Program.WriteIds<AnomalyIdentifiers>(StorageNames.AnomalyIDs, Ids.Anomalies);
			Program.WriteIds<AnomalyPropertiesIndentirifers>(StorageNames.AnomalyPropertyIDs, Ids.AnomalyProperties);

			// Both creatures share the Animal type ID and differ only by prefab.
			Program.Write(StorageNames.Monsters, "Data", new MonstersDescriptions
			{
				Descriptions =
				{
					{ Ids.Wolf, new MonstersDescriptions.Monster { PrefabName = "Monsters/Wolf", TypeID = Ids.Animal } },
					{ Ids.Boar, new MonstersDescriptions.Monster { PrefabName = "Monsters/Boar", TypeID = Ids.Animal } },
				},
			});
			// Each group lists its members with an amount range; a wolf pack has 2 to 3 wolves, a
			// boar group 1 to 2.
			Program.Write(StorageNames.MobGroups, "Data", new MobGroupsDescriptions
			{
				Groups =
				{
					{ Ids.WolfPack, new List<MobGroupsDescriptions.Member> { new MobGroupsDescriptions.Member { MonsterID = Ids.Wolf, MinAmount = 2, MaxAmount = 3 } } },
					{ Ids.Boars, new List<MobGroupsDescriptions.Member> { new MobGroupsDescriptions.Member { MonsterID = Ids.Boar, MinAmount = 1, MaxAmount = 2 } } },
				},
			});
			// Zone entries mix items, drop lists, mob groups, an anomaly, an artifact and plain
			// props. Entry fills the source type from the object type.
			Program.Write(StorageNames.SpawnZones, "Data", new SpawnZonesDescriptions
			{
				Descriptions =
				{
					{ Ids.ForestLoot, new SpawnZonesDescriptions.Zone { Entries =
					{
						Entry(ObjectType.ITEM, Ids.Branch, 100f, 2, 4), Entry(ObjectType.ITEM, Ids.Berries, 80f, 1, 3), Entry(ObjectType.ITEM, Ids.Stone, 60f, 1, 2),
						Entry(ObjectType.ITEM, Ids.RawMeat, 30f, 1, 1), Entry(ObjectType.DROPLIST, Ids.SupplyChest, 30f, 1, 1),
						Prop("Props/Crate"), Prop("Props/Barrel"),
					} } },
					{ Ids.WolfDen, new SpawnZonesDescriptions.Zone { Entries = { Entry(ObjectType.MOBGROUP, Ids.WolfPack, 100f, 1, 1), Entry(ObjectType.MOBGROUP, Ids.Boars, 50f, 1, 1) } } },
					// Three Moon stones: one to activate (ten minutes of the device's clock) and two to transmute.
					{ Ids.AnomalyField, new SpawnZonesDescriptions.Zone { IsStatic = true, Entries =
					{
						Entry(ObjectType.ANOMALY, Ids.RadiationField, 100f, 1, 1), Entry(ObjectType.ARTIFACT, Ids.MoonStone, 100f, 3, 3),
						Entry(ObjectType.DROPLIST, Ids.AnomalyCache, 100f, 1, 1),
					} } },
					// The building materials of the constructions and the stations' recipes, again each morning.
					{ Ids.Quarry, new SpawnZonesDescriptions.Zone { Entries =
					{
						Entry(ObjectType.ITEM, Ids.Stone, 100f, 10, 14), Entry(ObjectType.ITEM, Ids.ScrapMetal, 100f, 6, 9), Entry(ObjectType.ITEM, Ids.Branch, 100f, 8, 12),
						Entry(ObjectType.ITEM, Ids.Cloth, 100f, 3, 5),
					} } },
				},
			});

			// The story map's spawners: loot in the forest, the wolves' den, the anomaly field, the quarry.
			Program.Write(StorageNames.SpawnZones, Ids.StoryScene, MapSpawners(
				Spawner(1, Ids.ForestLoot, new Vector3(20f, 0f, 20f)), Spawner(2, Ids.WolfDen, new Vector3(-25f, 0f, 25f)), Spawner(3, Ids.AnomalyField, new Vector3(25f, 0f, -25f)),
				Daily(Spawner(4, Ids.Quarry, new Vector3(-20f, 0f, -20f)))));
			// The survival map's: forests and wolves' dens, enough for the branches and wolves its contracts ask for.
			Program.Write(StorageNames.SpawnZones, Ids.SurvivalScene, MapSpawners(
				Spawner(1, Ids.ForestLoot, new Vector3(20f, 0f, 20f)), Spawner(2, Ids.ForestLoot, new Vector3(20f, 0f, -20f)), Spawner(3, Ids.ForestLoot, new Vector3(40f, 0f, 0f)),
				Spawner(4, Ids.WolfDen, new Vector3(-25f, 0f, 25f)), Spawner(5, Ids.WolfDen, new Vector3(-25f, 0f, -25f))));

			// GraphID 0 and start point 0 match the first graph and its first node written below.
			// Between 1 and 3 radiation anomalies are asked for.
			Program.Write(StorageNames.Anomalies, "Data", new AnomaliesDescriptions
			{
				Descriptions =
				{
					{ Ids.RadiationField, new RandomAnomalyGeneratorServer { Type = AnomalyTypes.RADIATION, GraphID = 0, StartPoints = { 0 }, MinAnomalies = 1, MaxAnomalies = 3 } },
				},
			});
			// Each property is keyed by the same ID it carries in PropertyID. At curve position
			// 0.5 the core's Damage is 2.5 and its MaxDamage 1. Its growth curve gives 0.75 there.
			Program.Write(StorageNames.AnomalyProperties, "Data", new PossibleAnomalyProperties
			{
				Properties =
				{
					{ Ids.RadiationCore, new UniversalAnomalyProperty { PropertyID = Ids.RadiationCore, Label = "Radiation core", Type = AnomalyPropertyType.EFFECTS,
						ArtifactsReaction = { Ids.MoonStone }, Effects =
						{
							// Strongest at the centre (curve position 0), gone at the edge.
							new AllDebuffCurvyParameters { Type = DebuffType.RADIATION, DamageType = DamageType.RADIATION,
								Damage = AnimationCurve.Linear(0f, 5f, 1f, 0f), MaxDamage = AnimationCurve.Linear(0f, 2f, 1f, 0f), Duration = ItemTables.Flat(5f), Period = ItemTables.Flat(1f) },
						} } },
					{ Ids.PulsingGrowth, new UniversalAnomalyProperty { PropertyID = Ids.PulsingGrowth, Label = "Pulsing growth", Type = AnomalyPropertyType.GROWCURVE,
						GrowCurve = AnimationCurve.Linear(0f, 0.5f, 1f, 1f), GrowCurveTimeMod = 2f } },
				},
			});
			// A walk of graph 0 takes the core, then the growth.
			Program.Write(StorageNames.AnomalyGraphs, "Data", new AnomalyGraphsList
			{
				Graphs =
				{
					new AnomalyGraphsList.Graph { Nodes =
					{
						new AnomalyGraphsList.Node { PropertyID = Ids.RadiationCore, Links = { 1 } },
						new AnomalyGraphsList.Node { PropertyID = Ids.PulsingGrowth },
					} },
				},
			});
		}

		/// <summary>
		/// A prop entry sets only the type and prefab path, so its id, probability and amounts stay
		/// at their defaults.
		/// </summary>
		static SpawnZonesDescriptions.Entry Prop(string prefab)
		{
			return new SpawnZonesDescriptions.Entry { type = ObjectType.PREFAB, prefab = prefab };
		}

		/// <summary>
		/// The spawner's name is read from Ids.SpawnZones at the zone ID, the same table the
		/// spawn-zone IDs are written from.
		/// </summary>
		static SpawnRandomizerServer Spawner(int id, int zone, Vector3 position)
		{
			return new SpawnRandomizerServer { ID = id, SelectedZone = zone, name = Ids.SpawnZones[zone], position = position };
		}

		/// <summary>A spawner that spawns its zone again each day as the day begins (08:00).</summary>
		static SpawnRandomizerServer Daily(SpawnRandomizerServer spawner)
		{
			// Daily changes the spawner it is given and returns that same object, so it can wrap a
			// Spawner call inline.
			spawner.SpawnType = SpawnZoneType.Periodic;
			spawner.TimeFrom = 8;
			return spawner;
		}

		/// <summary>A map's spawners as MasterSpawner keeps them: it takes them in through its Load.</summary>
		static MasterSpawner MapSpawners(params SpawnRandomizerServer[] spawners)
		{
			// Lays out the bytes the Load call then reads: a single zero byte, the spawner count,
			// then each spawner's own Save output in argument order.
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write((byte)0);
			writer.Write(spawners.Length);
			foreach (SpawnRandomizerServer spawner in spawners)
				spawner.Save(writer);
			// The stream is rewound after writing; otherwise Load would start reading at its end.
			stream.Position = 0;
			MasterSpawner master = new MasterSpawner();
			master.Load(new BinaryReader(stream));
			return master;
		}

		/// <summary>
		/// Artifact entries get the ARTIFACTS source type and every other type gets SHOPS. For
		/// example, the Moon stone entry is ARTIFACTS and the Branch entry is SHOPS.
		/// </summary>
		static SpawnZonesDescriptions.Entry Entry(ObjectType type, int id, float probability, int min, int max)
		{
			return new SpawnZonesDescriptions.Entry { type = type, id = id, Probability = probability, MinAmount = min, MaxAmount = max,
				sourceType = type == ObjectType.ARTIFACT ? LootGroupVariant.SourceTypes.ARTIFACTS : LootGroupVariant.SourceTypes.SHOPS };
		}
	}
}
