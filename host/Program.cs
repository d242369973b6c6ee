using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// The start: what Unity does around the game. It registers the scenes, loads the first one and
	/// runs frames, reading one command a line (the stand-in for touch, keys and the display).
	/// </summary>
	public static class Program
	{
		public const string FirstScene = "start";

		public static int Main(string[] args)
		{
			Setup();
			Engine.LoadScene(FirstScene);
			// The first frame draws the first screen before any input comes.
			Engine.Frame();
			string line;
			while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
			{
				string output = Execute(line);
				if (output.Length > 0)
					Console.Write(output);
				if (line.Trim() == "quit")
					break;
			}
			Engine.Quit();
			return 0;
		}

		/// <summary>Registers the scenes and what the editor's layout would have given the objects.</summary>
		public static void Setup()
		{
			Scenes.Register();
			// An object has one input listener (UICamera keeps one per object).
			if (!Engine.ExclusiveTypes.Contains(typeof(IEventsListener)))
				Engine.ExclusiveTypes.Add(typeof(IEventsListener));
			foreach (Type t in new[] { typeof(UIWidget), typeof(UIPanel), typeof(UIControl), typeof(UIControlsGroup), typeof(UIIndicator),
				typeof(UIPopupLabel), typeof(UILabelLinkedBackground), typeof(UIMiniMapNote) })
			{
				if (!Engine.AuthoredTypes.Contains(t))
					Engine.AuthoredTypes.Add(t);
			}
		}

		/// <summary>Runs one input command and answers what it prints.</summary>
		public static string Execute(string line)
		{
			string[] parts = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				return "";
			string error;
			switch (parts[0])
			{
				case "click":
					GameObject target = Find(parts.Length > 1 ? parts[1] : "", out error);
					if (target == null)
						return error + "\n";
					UICamera.Click(target);
					Engine.Frame();
					return "";
				case "key":
					KeyCode key;
					if (parts.Length < 2 || !Enum.TryParse(parts[1], true, out key))
						return "unknown key: " + (parts.Length > 1 ? parts[1] : "") + "\n";
					Input.PressKey(key);
					Engine.Frame();
					return "";
				case "move":
					GameObject moved = Find(parts.Length > 1 ? parts[1] : "", out error);
					if (moved == null)
						return error + "\n";
					float x, y, z;
					if (parts.Length < 5 || !TryFloat(parts[2], out x) || !TryFloat(parts[3], out y) || !TryFloat(parts[4], out z))
						return "usage: move PATH X Y Z\n";
					moved.transform.position = new Vector3(x, y, z);
					return "";
				case "wait":
					float seconds;
					if (parts.Length < 2 || !TryFloat(parts[1], out seconds))
						return "usage: wait SECONDS\n";
					Engine.Run(seconds);
					return "";
				case "show":
					return Show();
				case "quit":
					return "";
				default:
					return "unknown command: " + parts[0] + "\n";
			}
		}

		static bool TryFloat(string text, out float value)
		{
			return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		/// <summary>An object's names from its root, "/"-separated.</summary>
		public static string PathOf(GameObject go)
		{
			List<string> names = new List<string>();
			for (Transform t = go.transform; t != null; t = t.parent)
				names.Insert(0, t.name);
			return string.Join("/", names);
		}

		/// <summary>The object at a full path, or the one object whose path ends with it (active ones first).</summary>
		public static GameObject Find(string path, out string error)
		{
			error = null;
			path = path.Trim('/');
			GameObject[] all = Engine.AllObjects();
			GameObject exact = all.FirstOrDefault(g => PathOf(g) == path && g.activeInHierarchy) ?? all.FirstOrDefault(g => PathOf(g) == path);
			if (exact != null)
				return exact;
			GameObject[] trailing = all.Where(g => PathOf(g).EndsWith("/" + path) || g.name == path).ToArray();
			GameObject[] shown = trailing.Where(IsShown).ToArray();
			GameObject[] active = trailing.Where(g => g.activeInHierarchy).ToArray();
			GameObject[] candidates = shown.Length > 0 ? shown : active.Length > 0 ? active : trailing;
			if (candidates.Length == 1)
				return candidates[0];
			error = candidates.Length == 0
				? "no object at " + path
				: "ambiguous: " + path + " could be " + string.Join(", ", candidates.Take(5).Select(PathOf));
			return null;
		}

		/// <summary>Active, and not inside a control that is hidden.</summary>
		static bool IsShown(GameObject go)
		{
			if (!go.activeInHierarchy)
				return false;
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				UIControl control = t.GetComponent<UIControl>();
				if (control != null && !control.Visible)
					return false;
			}
			return true;
		}

		/// <summary>The screen: the scene, each shown label's path and text, each shown picture, each lit light, and the open windows.</summary>
		public static string Show()
		{
			StringBuilder screen = new StringBuilder();
			screen.Append("scene: ").Append(Application.loadedLevelName).Append('\n');
			foreach (GameObject go in Engine.AllObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (UILabel label in go.GetComponents<UILabel>())
				{
					if (label.enabled && !string.IsNullOrEmpty(label.text))
						screen.Append("label ").Append(PathOf(go)).Append(": ").Append(label.text.Replace("\n", " / ")).Append('\n');
				}
				foreach (UITexture texture in go.GetComponents<UITexture>())
				{
					if (texture.enabled && texture.mainTexture != null)
						screen.Append("picture ").Append(PathOf(go)).Append(": ").Append(texture.mainTexture.name).Append('\n');
				}
				foreach (Light light in go.GetComponents<Light>())
				{
					if (light.enabled)
						screen.Append("light ").Append(PathOf(go)).Append('\n');
				}
			}
			foreach (UIWindow window in UIWindowsManager.GetOpenedWindows())
				screen.Append("window ").Append(window.GetType().Name).Append(window.CachedGameObject.activeSelf ? "" : " (hidden)").Append('\n');
			return screen.ToString();
		}
	}
}
