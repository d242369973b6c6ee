/*
 * Checks in memory that curvy debuff parameters sample their curves at a distance, and that they
 * and a death description survive a binary Save/Load through a MemoryStream.
 */
using System;
using System.IO;
using Debuffs;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PlayerStateTests : GameTest
	{
		[Fact]
		public void CurvyDebuffParametersAreSampledAtTheVictimsDistance()
		{
			AllDebuffCurvyParameters curvy = new AllDebuffCurvyParameters();
			curvy.Type = DebuffType.DOTDAMAGE;
			// A linear curve falls from 10 at distance 0 to 0 at distance 1, so sampling it at
			// 0.25 gives 7.5. Probability is never set and must come out as 1.
			curvy.Damage = AnimationCurve.Linear(0f, 10f, 1f, 0f);

			AllDebuffParameters parameters = curvy.ToParameters(0.25f);

			Assert.Equal(DebuffType.DOTDAMAGE, parameters.type);
			Assert.Equal(7.5f, parameters.Damage, 3);
			Assert.Equal(1f, parameters.Probability, 3);
		}

		[Fact]
		public void CurvyDebuffParametersLoadWhatTheySave()
		{
			AllDebuffCurvyParameters curvy = new AllDebuffCurvyParameters();
			curvy.Type = DebuffType.RADIATION;
			curvy.DamageType = DamageType.RADIATION;
			curvy.Period = new AnimationCurve(new Keyframe(0f, 2f), new Keyframe(0.5f, 1f), new Keyframe(1f, 4f));
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			curvy.Save(writer);
			// An int written after Save must be read back right after Load, which shows that Load
			// consumes exactly the bytes Save wrote.
			writer.Write(42);

			AllDebuffCurvyParameters loaded = new AllDebuffCurvyParameters();
			stream.Position = 0;
			BinaryReader reader = new BinaryReader(stream);
			loaded.Load(reader);

			Assert.Equal(DamageType.RADIATION, loaded.DamageType);
			Assert.Equal(3, loaded.Period.length);
			// The three keys must all survive. The curve's value at 0.7, between keys, must match
			// to four decimals.
			Assert.Equal(curvy.Period.Evaluate(0.7f), loaded.Period.Evaluate(0.7f), 4);
			Assert.Equal(42, reader.ReadInt32());
		}

		[Fact]
		public void DeathDescriptionLoadsWhatItSaves()
		{
			DeathDescription death = new DeathDescription();
			death.Reason = DeathReason.ANOMALY;
			death.DTime = new DateTime(2015, 3, 4, 5, 6, 7);
			death.Position = new Vector3(1f, 2f, 3f);
			MemoryStream stream = new MemoryStream();
			death.Save(new BinaryWriter(stream));

			DeathDescription loaded = new DeathDescription();
			stream.Position = 0;
			loaded.Load(new BinaryReader(stream));

			Assert.Equal(DeathReason.ANOMALY, loaded.Reason);
			Assert.Equal(death.DTime, loaded.DTime);
			Assert.Equal(3f, loaded.Position.z);
			// Load must leave the stream at its end, reading no more or less than Save wrote.
			Assert.Equal(stream.Length, stream.Position);
		}
	}
}
