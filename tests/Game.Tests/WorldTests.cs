/*
 * Tests two world pieces that change over time: an aggression level summed from heard sounds,
 * which counts only sounds in range and drops each one after a while, and a torch that dims as it
 * burns.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class WorldTests : GameTest
	{
		[Fact]
		public void AgressionSumsTheSoundsHeardInRangeUntilEachIsForgotten()
		{
			Transform listener = new GameObject("Listener").transform;
			// The range is passed squared: 10 × 10 = 100, a 10-unit radius around the listener.
			AgressionLevelSList list = new AgressionLevelSList(listener, 10f * 10f, 2f);
			list.HearSound(new HeardSoundData(20f, new Vector3(3f, 0f, 0f), 1f, 5f), 1f, true);
			list.HearSound(new HeardSoundData(20f, new Vector3(0f, 0f, 4f), 3f, 7f), 1f, true);
			list.HearSound(new HeardSoundData(20f, new Vector3(11f, 0f, 0f), 3f, 100f), 1f, true);
			list.HearSound(new HeardSoundData(2f, new Vector3(5f, 0f, 0f), 3f, 100f), 1f, true);
			// Only the first two sounds, at distances 3 and 4, are expected to count: 5 + 7 = 12.
			// The third is 11 units away, past the range. The fourth is 5 units away but carries 2
			// instead of 20 as its first value.
			Assert.Equal(12f, list.agressionLevel);

			Engine.Run(3f);
			// After 3 seconds only the second sound's 7 is expected to remain; after 4 more
			// seconds nothing remains.
			Assert.Equal(7f, list.agressionLevel);
			Engine.Run(4f);
			Assert.Equal(0f, list.agressionLevel);
		}

		[Fact]
		public void AgressionFallsWithDistanceUpToMaxMagnitude()
		{
			Transform listener = new GameObject("Anomaly").transform;
			AgressionLevelSList list = new AgressionLevelSList(listener, 100f, 1f);
			list.maxMagnitude = 8f;
			list.HearSound(new HeardSoundData(1f, new Vector3(2f, 0f, 0f), 5f, 10f), 1f, false);
			// The expected value matches 10 × (1 − 2 / 8) = 7.5: the sound's 10 scaled down by its
			// distance of 2 over a maxMagnitude of 8.
			Assert.Equal(7.5f, list.agressionLevel, 3);
			list.ForgetAllSounds();
			Assert.Equal(0f, list.agressionLevel);
		}

		[Fact]
		public void TorchlightDimsAsItBurnsAndSkippedTimeBurnsItOut()
		{
			GameObject go = new GameObject("Torch");
			Light light = go.AddComponent<Light>();
			Torchlight torch = go.AddComponent<Torchlight>();
			torch.BurnTime = 10f;
			torch.MaxIntensity = 2f;
			Assert.Same(torch, Torchlight.Instance);

			Engine.Run(5f);
			// Halfway through a 10-second burn, the intensity is expected to be half of
			// MaxIntensity 2, which is 1.
			Assert.Equal(1f, light.intensity, 1);
			// Skipping 6 seconds exceeds the 5 seconds of burn left, so the light is expected to
			// be switched off.
			Torchlight.Instance.OnTimeSkipped(6f);
			Assert.False(light.enabled);
		}
	}
}
