/*
 * Tests two world pieces. The first is which kind of water-free zone the player is reported in as
 * it moves between two overlapping trigger zones. The second is how an anomaly's item reaction
 * compares and whether it survives a binary save and load. The helpers build bare scene objects: a
 * 4-unit trigger box carrying the component under test, and a player with a character controller
 * placed far from every zone.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class WorldPiecesTests : GameTest
	{
		/// <summary>
		/// The trigger box is 4 units on each side and centred on position, so it reaches 2 units
		/// either way; at x = 3 it spans x = 1 to 5.
		/// </summary>
		static GameObject createZone<T>(string name, Vector3 position) where T : Component
		{
			GameObject zone = new GameObject(name);
			zone.transform.position = position;
			BoxCollider box = zone.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(4f, 4f, 4f);
			zone.AddComponent<T>();
			return zone;
		}

		/// <summary>
		/// The player starts at x = 100, outside every zone the tests make, so no zone counts as
		/// entered until a test moves it.
		/// </summary>
		static GameObject createPlayer()
		{
			GameObject player = new GameObject("Player");
			player.layer = 11;
			player.transform.position = new Vector3(100f, 0f, 0f);
			player.AddComponent<CharacterController>();
			return player;
		}

		[Fact]
		public void WaterFreeZoneLastEnteredNamesThePuddle()
		{
			GameObject player = createPlayer();
			createZone<WaterFreeZoneTrigger>("Water", Vector3.zero);
			// Water spans x = -2 to 2 and acid spans x = 1 to 5, so the two overlap between x = 1
			// and 2.
			createZone<WaterFreeZoneTrigger>("Acid", new Vector3(3f, 0f, 0f)).GetComponent<WaterFreeZoneTrigger>().ZoneType = WaterFreeZoneTrigger.ZoneTypes.ACID;
			WaterFreeZoneTrigger.ZoneTypes zoneType;

			// At x = -1 only the water box contains the player.
			player.transform.position = new Vector3(-1f, 0f, 0f);
			Engine.Run(0.1f);
			Assert.True(WaterFreeZoneTrigger.IsPlayerInWaterFreeZone(out zoneType));
			Assert.Equal(WaterFreeZoneTrigger.ZoneTypes.WATER, zoneType);

			// At x = 1.5 the player is inside both boxes and never left the water; the expected
			// ACID shows the zone entered last is the one reported.
			player.transform.position = new Vector3(1.5f, 0f, 0f);
			Engine.Run(0.1f);
			WaterFreeZoneTrigger.IsPlayerInWaterFreeZone(out zoneType);
			Assert.Equal(WaterFreeZoneTrigger.ZoneTypes.ACID, zoneType);

			// Back at x = 100 both zones have been left, so the query is expected to return false.
			player.transform.position = new Vector3(100f, 0f, 0f);
			Engine.Run(0.1f);
			Assert.False(WaterFreeZoneTrigger.IsPlayerInWaterFreeZone(out zoneType));
		}

		[Fact]
		public void ItemReactionsAreOneKeyPerItemAndKindAndRoundTrip()
		{
			// Equality is expected to depend on both fields: the same item ID with a different
			// IsArtifact flag must compare unequal.
			Anomalies.ItemReaction artifact = new Anomalies.ItemReaction { ItemID = 5, IsArtifact = true };
			Assert.Equal(artifact, new Anomalies.ItemReaction { ItemID = 5, IsArtifact = true });
			Assert.NotEqual(artifact, new Anomalies.ItemReaction { ItemID = 5, IsArtifact = false });

			MemoryStream stream = new MemoryStream();
			artifact.Save(new BinaryWriter(stream));
			// Rewinds the stream so Load reads the bytes Save just wrote.
			stream.Position = 0;
			Anomalies.ItemReaction loaded = new Anomalies.ItemReaction();
			loaded.Load(new BinaryReader(stream));
			Assert.Equal(artifact, loaded);
			// Load must consume exactly the bytes Save wrote, no more and no fewer.
			Assert.Equal(stream.Length, stream.Position);
		}
	}
}
