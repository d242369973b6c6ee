using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>
	/// Each test starts the stand-in afresh, as the start does, with an empty save folder. The game
	/// keeps its documents folder for the whole run (NativePlugin caches it), so the run has one.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

		protected GameTest()
		{
			if (Directory.Exists(DataFolder))
				Directory.Delete(DataFolder, true);
			Application.SetDataFolders(Path.Combine(DataFolder, "data"), Path.Combine(DataFolder, "cache"));
			Engine.Reset();
			// The global save's singleton outlives a run; each test reads it afresh from its empty folder.
			typeof(GlobalPlayerData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			Host.Program.Setup();
		}

		protected static string DocumentsFolder { get { return Path.Combine(DataFolder, "data"); } }

		/// <summary>Runs the start's input commands and answers what they print.</summary>
		protected static string Run(params string[] commands)
		{
			string output = "";
			foreach (string command in commands)
				output += Host.Program.Execute(command);
			return output;
		}

		public void Dispose()
		{
			Engine.Reset();
		}
	}
}
