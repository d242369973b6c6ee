/*
 * Checks two pieces without starting a game. HelperState's shown message IDs and death count
 * survive a save to a stream and a load back. ZonesPassageMarker finds markers by their index and
 * keeps the last one made as its instance.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class TasksPiecesTests : GameTest
	{
		[Fact]
		public void HelperStateKeepsShownMessagesAndDeathsThroughASave()
		{
			HelperState state = new HelperState();
			state.ShownMessageIDs.Add(3);
			state.ProcessPlayerDeath();
			MemoryStream stream = new MemoryStream();
			state.Save(new BinaryWriter(stream));

			HelperState loaded = new HelperState();
			// The stream is rewound so the load reads what the save wrote.
			stream.Position = 0;
			loaded.Load(new BinaryReader(stream));

			Assert.Contains(3, loaded.ShownMessageIDs);
			Assert.Equal(1, loaded.DeathsCount);
			// The load reads to the end of the stream, so nothing the save wrote is left over.
			Assert.Equal(stream.Length, stream.Position);
		}

		[Fact]
		public void PassageMarkersAreFoundByIndexAndTheLastMadeIsTheInstance()
		{
			ZonesPassageMarker first = new GameObject("first").AddComponent<ZonesPassageMarker>();
			first.Index = 0;
			ZonesPassageMarker second = new GameObject("second").AddComponent<ZonesPassageMarker>();
			second.Index = 1;

			Assert.Same(second, ZonesPassageMarker.GetMarkerByIndex(1));
			Assert.Same(first, ZonesPassageMarker.GetMarkerByIndex(0));
			// No marker has index 2, so the lookup gives null rather than throwing.
			Assert.Null(ZonesPassageMarker.GetMarkerByIndex(2));
			Assert.Same(second, ZonesPassageMarker.Instance);
		}
	}
}
