using System.Collections.Generic;

namespace DataMaker
{
	/// <summary>
	/// Creatures, spawn zones and anomalies (issue 8).
	/// </summary>
	public static class WorldTables
	{
		public static void Write()
		{
			Program.WriteIds<MobIdentifiers>(StorageNames.MobIDs, Ids.Mobs);
			Program.WriteIds<MobTypeIdentifiers>(StorageNames.MobTypeIDs, Ids.MobTypes);
			Program.Write(StorageNames.Monsters, "Data", new MonstersDescriptions
			{
				Descriptions =
				{
					{ Ids.Wolf, new MonstersDescriptions.Monster { PrefabName = "Monsters/Wolf", TypeID = Ids.Animal } },
					{ Ids.Boar, new MonstersDescriptions.Monster { PrefabName = "Monsters/Boar", TypeID = Ids.Animal } },
				},
			});
		}
	}
}
