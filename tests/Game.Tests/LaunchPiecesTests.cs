/*
 * Checks two loading pieces on their own. NewStringSaver round-trips a string through a
 * BinaryWriter and BinaryReader. LevelLoadFade either fades the screen over a set duration and
 * then loads a registered scene, or fades a cleared screen back in and removes itself.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LaunchPiecesTests : GameTest
	{
		[Fact]
		public void NewStringSaverReadsBackAnyText()
		{
			MemoryStream stream = new MemoryStream();
			NewStringSaver.Save("Костёр 2", new BinaryWriter(stream));
			stream.Position = 0;
			Assert.Equal("Костёр 2", NewStringSaver.Load(new BinaryReader(stream)));
			// The read must consume exactly the bytes written, ending at the stream's end.
			Assert.Equal(stream.Length, stream.Position);
		}

		[Fact]
		public void LevelLoadFadeCoversTheScreenThenLoadsTheLevel()
		{
			Engine.RegisterScene("next", () => new GameObject("NextRoot"));
			LevelLoadFade fade = new GameObject("Fade").AddComponent<LevelLoadFade>();
			fade.FadeAndLoadLevel(Color.black, 2f, false, "next");

			Engine.Run(1f);
			// One second into the 2-second fade, alpha is near half and the level has not loaded
			// yet.
			Assert.InRange(fade.FadeColor.a, 0.4f, 0.6f);
			Assert.NotEqual("next", Application.loadedLevelName);

			Engine.Run(1.5f);
			Assert.Equal("next", Application.loadedLevelName);
		}

		[Fact]
		public void LevelLoadFadeUncoversTheViewAndRemovesItself()
		{
			LevelLoadFade fade = new GameObject("Fade").AddComponent<LevelLoadFade>();
			fade.ClearScreen(Color.black);
			Assert.Equal(1f, fade.FadeColor.a);

			fade.FadeIn(1f);
			Engine.Run(1.5f);
			// Unity's overloaded equality is true once the component has been destroyed.
			Assert.True(fade == null);
		}
	}
}
