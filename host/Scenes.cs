using UnityEngine;

namespace Host
{
	/// <summary>
	/// The scene table: for each scene name the code loads, the root objects that scene holds.
	/// Only what the code needs; no art.
	/// </summary>
	public static class Scenes
	{
		public static void Register()
		{
			Engine.RegisterScene(Program.FirstScene, BuildStart);
		}

		/// <summary>The first scene. It will hold the GameLauncher once that class builds.</summary>
		static void BuildStart()
		{
		}
	}
}
