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

		/// <summary>
		/// The interface's root: UIRoot with the camera that delivers the taps (UICamera.list[0]).
		/// </summary>
		static GameObject BuildInterface()
		{
			GameObject root = new GameObject("UI Root");
			root.AddComponent<UIRoot>();
			GameObject camera = new GameObject("Camera");
			camera.transform.SetParent(root.transform, false);
			camera.AddComponent<Camera>().orthographic = true;
			camera.AddComponent<UICamera>();
			return root;
		}

		/// <summary>
		/// The first scene, and the menu's: the interface and the GameLauncher, which starts the
		/// game once and puts the menu on the interface each time the scene loads.
		/// </summary>
		static void BuildStart()
		{
			BuildInterface();
			new GameObject("GameLauncher").AddComponent<GameLauncher>();
		}
	}
}
