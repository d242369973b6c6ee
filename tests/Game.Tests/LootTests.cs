/*
 * Checks a loot group's weighted random draw and its binary Save/Load round trip. Groups are built
 * in memory with the variant helper, and the loaded copy is read back from the same stream the
 * original was written to.
 */
using System.IO;
using Xunit;

namespace Game.Tests
{
	public class LootTests : GameTest
	{
		/// <summary>
		/// Builds a variant with only its entity and weight set, so every other field keeps its
		/// default.
		/// </summary>
		static LootGroupVariant variant(int entityID, int weight)
		{
			return new LootGroupVariant() { EntityID = entityID, Weight = weight };
		}

		[Fact]
		public void RandomVariantIsDrawnByWeightAndNeverAWeightlessOne()
		{
			LootGroup group = new LootGroup();
			group.Variants.Add(variant(1, 0));
			group.Variants.Add(variant(2, 3));
			// One variant weighs 0 and the other weighs 3, so fifty draws must all return entity
			// 2. An empty group draws null.
			for (int i = 0; i < 50; i++)
				Assert.Equal(2, group.GetRandomVariant().EntityID);

			Assert.Null(new LootGroup().GetRandomVariant());
		}

		[Fact]
		public void LootGroupRoundTripsWithItsVariants()
		{
			LootGroup group = new LootGroup() { ID = 4 };
			group.DropAmountRange[1] = 3;
			LootGroupVariant artifact = variant(9, 2);
			artifact.SourceType = LootGroupVariant.SourceTypes.ARTIFACTS;
			artifact.EntityAmountRange[1] = 5;
			group.Variants.Add(artifact);
			MemoryStream stream = new MemoryStream();
			group.Save(new BinaryWriter(stream));

			LootGroup loaded = new LootGroup();
			stream.Position = 0;
			loaded.Load(new BinaryReader(stream));

			Assert.Equal(3, loaded.DropAmountRange[1]);
			LootGroupVariant found = loaded.GetSpecificVariant(9);
			Assert.Equal(LootGroupVariant.SourceTypes.ARTIFACTS, found.SourceType);
			Assert.Equal(5, found.EntityAmountRange[1]);
			Assert.Null(loaded.GetSpecificVariant(1));
			// The reader must stop at the end of the stream, so Load consumes exactly the bytes
			// that Save wrote.
			Assert.Equal(stream.Length, stream.Position);
		}
	}
}
