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

		/// <summary>
		/// Runs one input command and answers what it prints. A PATH is the rest of the line (before
		/// the numbers that follow it), so full paths with spaces are taken.
		/// </summary>
		public static string Execute(string line)
		{
			string[] parts = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				return "";
			string error;
			switch (parts[0])
			{
				case "click":
					GameObject target = Find(PathPart(parts, 0), out error);
					if (target == null)
						return error + "\n";
					UICamera.Click(WorldTap(target));
					Engine.Frame();
					return "";
				case "drag":
					float dx, dy;
					if (parts.Length < 4 || !TryFloat(parts[parts.Length - 2], out dx) || !TryFloat(parts[parts.Length - 1], out dy))
						return "usage: drag PATH DX DY\n";
					GameObject dragged = Find(PathPart(parts, 2), out error);
					if (dragged == null)
						return error + "\n";
					UICamera.Drag(dragged, new Vector2(dx, dy));
					Engine.Frame();
					return "";
				case "key":
					KeyCode key;
					if (parts.Length < 2 || !Enum.TryParse(parts[1], true, out key))
						return "unknown key: " + (parts.Length > 1 ? parts[1] : "") + "\n";
					Input.PressKey(key);
					Engine.Frame();
					return "";
				case "look":
					float lx, ly;
					if (parts.Length < 3 || !TryFloat(parts[1], out lx) || !TryFloat(parts[2], out ly))
						return "usage: look DX DY\n";
					Input.MoveMouse(new Vector2(lx, ly));
					Engine.Frame();
					return "";
				case "hold":
					float held;
					if (parts.Length < 3 || !TryFloat(parts[1], out held))
						return "usage: hold SECONDS KEY [KEY ...]\n";
					KeyCode[] keys = new KeyCode[parts.Length - 2];
					for (int i = 0; i < keys.Length; i++)
					{
						if (!Enum.TryParse(parts[i + 2], true, out keys[i]))
							return "unknown key: " + parts[i + 2] + "\n";
					}
					for (int frame = (int)Math.Round(held / Engine.FrameTime); frame > 0 && !Engine.QuitRequested; frame--)
					{
						foreach (KeyCode k in keys)
							Input.PressKey(k);
						Engine.Frame();
					}
					return "";
				case "move":
					float x, y, z;
					if (parts.Length < 5 || !TryFloat(parts[parts.Length - 3], out x) || !TryFloat(parts[parts.Length - 2], out y) || !TryFloat(parts[parts.Length - 1], out z))
						return "usage: move PATH X Y Z\n";
					GameObject moved = Find(PathPart(parts, 3), out error);
					if (moved == null)
						return error + "\n";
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

		/// <summary>
		/// A tap on a world object (outside the interface) is a tap on the screen where the main camera
		/// shows it, on no control: the mouse goes there and the tap's object is null.
		/// </summary>
		static GameObject WorldTap(GameObject target)
		{
			if (target.GetComponentInParent<UIRoot>() != null || Camera.main == null)
				return target;
			Collider body = target.GetComponentsInChildren<Collider>().FirstOrDefault();
			Input.mousePosition = Camera.main.WorldToScreenPoint(body != null ? body.bounds.center : target.transform.position);
			return null;
		}

		/// <summary>The words after the command, less the given number of trailing ones, as one path.</summary>
		static string PathPart(string[] parts, int trailing)
		{
			return string.Join(" ", parts.Skip(1).Take(Math.Max(0, parts.Length - 1 - trailing)));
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

		/// <summary>
		/// An object's path as `show` prints it and `click` takes it back: a name that its siblings
		/// share carries "#N", its place among them from 1.
		/// </summary>
		public static string IndexedPathOf(GameObject go)
		{
			return string.Join("/", Segments(go, Engine.RootObjects()));
		}

		static List<string> Segments(GameObject go, GameObject[] roots)
		{
			List<string> names = new List<string>();
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				IEnumerable<Transform> siblings = t.parent != null
					? Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild)
					: roots.Select(g => g.transform);
				Transform[] namesakes = siblings.Where(s => s != null && s.name == t.name).ToArray();
				names.Insert(0, namesakes.Length > 1 ? t.name + "#" + (Array.IndexOf(namesakes, t) + 1) : t.name);
			}
			return names;
		}

		/// <summary>Whether a path's segment (with or without "#N") names an object's segment.</summary>
		static bool SegmentMatches(string wanted, string segment)
		{
			return wanted == segment || (wanted.IndexOf('#') < 0 ? segment.StartsWith(wanted + "#") && segment.LastIndexOf('#') == wanted.Length : wanted == segment + "#1");
		}

		/// <summary>
		/// The object at a full path, or the one object whose path ends with it (shown ones first,
		/// then active ones). A segment may pick one of same-named siblings with "#N".
		/// </summary>
		public static GameObject Find(string path, out string error)
		{
			error = null;
			string[] wanted = path.Trim().Trim('/').Split('/');
			GameObject[] roots = Engine.RootObjects();
			List<KeyValuePair<GameObject, List<string>>> all = Engine.AllObjects().Select(g => new KeyValuePair<GameObject, List<string>>(g, Segments(g, roots))).ToList();
			Func<List<string>, bool> full = s => s.Count == wanted.Length && wanted.Select((w, i) => SegmentMatches(w, s[i])).All(m => m);
			GameObject[] exact = all.Where(p => full(p.Value)).Select(p => p.Key).ToArray();
			GameObject[] trailing = exact.Length > 0 ? exact : all.Where(p => p.Value.Count >= wanted.Length
				&& wanted.Select((w, i) => SegmentMatches(w, p.Value[p.Value.Count - wanted.Length + i])).All(m => m)).Select(p => p.Key).ToArray();
			GameObject[] shown = trailing.Where(IsShown).ToArray();
			GameObject[] active = trailing.Where(g => g.activeInHierarchy).ToArray();
			GameObject[] candidates = shown.Length > 0 ? shown : active.Length > 0 ? active : trailing;
			if (candidates.Length == 1)
				return candidates[0];
			error = candidates.Length == 0
				? "no object at " + path
				: "ambiguous: " + path + " could be " + string.Join(", ", candidates.Take(8).Select(IndexedPathOf));
			return null;
		}

		/// <summary>Active, and not inside a control that is hidden. Reads the controls that are there (GetComponent would add one to a placeholder).</summary>
		static bool IsShown(GameObject go)
		{
			if (!go.activeInHierarchy)
				return false;
			for (Transform t = go.transform; t != null; t = t.parent)
			{
				UIControl control = t.GetComponents<UIControl>().FirstOrDefault();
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
			GameObject[] roots = Engine.RootObjects();
			foreach (GameObject go in Engine.AllObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (UILabel label in go.GetComponents<UILabel>())
				{
					if (label.enabled && !string.IsNullOrEmpty(label.text))
						screen.Append("label ").Append(string.Join("/", Segments(go, roots))).Append(": ").Append(label.text.Replace("\n", " / ")).Append('\n');
				}
				foreach (UITexture texture in go.GetComponents<UITexture>())
				{
					if (texture.enabled && texture.mainTexture != null)
						screen.Append("picture ").Append(string.Join("/", Segments(go, roots))).Append(": ").Append(texture.mainTexture.name).Append('\n');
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
