/*
 * Unit tests for single game parts, each built by hand on a fresh engine. They cover account and
 * mode save data round-tripped through a memory stream, the interpolator driven by engine time,
 * the flashlight's toggle and battery, and a label background that follows its label's printed
 * width.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BasePiecesTests : GameTest
	{
		[Fact]
		public void AccountDataRoundTripsAndWritesMissingLoginAsEmpty()
		{
			AccountData account = AccountData.CreateNew();
			account.ID = 7;
			account.Gold = 1234567890123L;
			// One item ID and one task ID are taken before saving, so the loaded account handing
			// out item ID 2 shows the counter was saved.
			account.GetNewItemServerID();
			account.GetNewTaskServerID();
			MemoryStream stream = new MemoryStream();
			account.Save(new BinaryWriter(stream));

			AccountData loaded = new AccountData();
			stream.Position = 0;
			loaded.Load(new BinaryReader(stream));

			Assert.Equal(7, loaded.ID);
			Assert.Equal("", loaded.Login);
			Assert.Equal(1234567890123L, loaded.Gold);
			Assert.Equal(2, loaded.GetNewItemServerID());
			Assert.Equal(stream.Length, stream.Position);
		}

		[Fact]
		public void InterpolatorFollowsGameTimeAndSkipsThePausedSpan()
		{
			// Traced from the asserts, the value runs from 0 to 10 over 5 seconds, so 2 seconds
			// give 4. The 3 paused seconds add nothing, and 4 more seconds pass the end, leaving
			// 10 with the interpolator inactive.
			CustomInterpolator interpolator = new CustomInterpolator(5f, 0f, 10f, false);
			interpolator.Start();
			Engine.Run(2f);
			Assert.Equal(4f, interpolator.GetValue(), 2);

			interpolator.Pause();
			Engine.Run(3f);
			interpolator.Resume();
			Assert.Equal(4f, interpolator.GetValue(), 2);

			Engine.Run(4f);
			Assert.Equal(10f, interpolator.GetValue());
			Assert.False(interpolator.IsActive);
		}

		[Fact]
		public void InterpolatorScalesItsCurveBetweenTheEndKeys()
		{
			CustomInterpolator interpolator = new CustomInterpolator(AnimationCurve.Linear(0f, 0f, 1f, 1f), false);
			interpolator.StartValue = 10f;
			interpolator.TargetValue = 20f;
			interpolator.Start();
			// Half a second along the 0..1 linear curve lands halfway between 10 and 20, that is
			// 15.
			Engine.Run(0.5f);
			Assert.Equal(15f, interpolator.GetValue(), 2);
		}

		[Fact]
		public void FlashlightTogglesOnItsKeyAndDimsWithTheBattery()
		{
			GameObject go = new GameObject("Flashlight");
			Light light = go.AddComponent<Light>();
			GkFlashlight flashlight = go.AddComponent<GkFlashlight>();
			flashlight.dechargeRate = 10f;
			Assert.NotNull(go.GetComponent<AudioSource>());

			Engine.Run(1f);
			Assert.True(light.enabled);
			// After one second at a decharge rate of 10, the intensity is 1.5 scaled by 0.9,
			// matching a battery at 90 percent.
			Assert.Equal(1.5f * 0.9f, light.intensity, 2);

			Input.PressKey(KeyCode.F);
			Engine.Frame();
			Assert.False(light.enabled);

			flashlight.Recharge(10f);
			Engine.Run(11f);
			Assert.Equal(0f, flashlight.batteryPercentage);
			Assert.False(light.enabled);
			Assert.Equal(1.5f, light.intensity);
		}
	
		[Fact]
		public void ModeDataOfTheDeprecatedVersionKeepsTheCharacterAndFirstPurchaseCount()
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			// The hand-written version 1 stream holds a count of 2 pairs using key 5 twice, then
			// one recipe ID (42), then a zero count.
			writer.Write((byte)1);
			writer.Write(2);
			writer.Write(5); writer.Write(1);
			writer.Write(5); writer.Write(9);
			writer.Write(1); writer.Write(42);
			writer.Write(0);
			GlobalModeData data = new GlobalModeData { CurrentCharacterID = 3 };
			data.LearnedRecipesIDs.Add(7);

			stream.Position = 0;
			data.Load(new BinaryReader(stream));

			// The preset character 3 survives the load, the first count for the repeated key 5 is
			// kept, and the recipe list is replaced, dropping the preset 7.
			Assert.Equal(3, data.CurrentCharacterID);
			Assert.Equal(1, data.PurchasedForSkillPointsContainersMap[5]);
			Assert.Equal(new[] { 42 }, data.LearnedRecipesIDs);
		}

		[Fact]
		public void LinkedBackgroundKeepsItsMarginAndAnEvenWidth()
		{
			UILabelLinkedBackground linked = null;
			Engine.RegisterScene("label", () => linked = new GameObject("Tip").AddComponent<UILabelLinkedBackground>());
			Engine.LoadScene("label");
			int margin = linked.Background.width - Mathf.RoundToInt(linked.Label.printedSize.x);

			linked.Label.text = "A longer tip text";

			int width = Mathf.RoundToInt(margin + linked.Label.printedSize.x);
			// width + (width & 1) rounds an odd width up to even, so 101 gives 102 and 100 stays
			// 100.
			Assert.Equal(width + (width & 1), linked.Background.width);
		}
	}
}
