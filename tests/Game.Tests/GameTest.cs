using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Each test starts the stand-in afresh, as the start does, with its own save folder.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string DataFolder;

		protected GameTest()
		{
			DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Application.SetDataFolders(Path.Combine(DataFolder, "data"), Path.Combine(DataFolder, "cache"));
			Engine.Reset();
			Host.Program.Setup();
		}

		public void Dispose()
		{
			Engine.Reset();
			if (Directory.Exists(DataFolder))
				Directory.Delete(DataFolder, true);
		}
	}
}
