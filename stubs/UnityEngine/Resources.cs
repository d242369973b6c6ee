// Stand-in for UnityEngine.Resources and PlayerPrefs: data files from the Resources folder, blank placeholders for missing art, prefs kept in a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		/// <summary>Where the game's Resources folder was copied (src/Resources in the build output).</summary>
		public static string Root = Path.Combine(AppContext.BaseDirectory, "Resources");

		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly Dictionary<string, Action<GameObject>> layouts = new Dictionary<string, Action<GameObject>>();

		/// <summary>
		/// What the editor saved in a prefab beyond its blank placeholder (the elements of arrays the
		/// code indexes), given by the start. A stand-in member, not Unity's.
		/// </summary>
		public static void RegisterLayout(string path, Action<GameObject> layout) { layouts[path] = layout; }

		static readonly HashSet<string> wholePrefabs = new HashSet<string>();

		/// <summary>
		/// A prefab the start builds whole (a creature, a crate): no blank placeholder, so GetComponent
		/// answers only what it holds. A stand-in member, not Unity's.
		/// </summary>
		public static void RegisterPrefab(string path, Action<GameObject> layout)
		{
			RegisterLayout(path, layout);
			wholePrefabs.Add(path);
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>
		/// A TextAsset when path.bytes or path.txt exists; otherwise a blank placeholder of the type
		/// asked (a GameObject for a prefab). A missing TextAsset answers null.
		/// </summary>
		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			Object cached;
			if (cache.TryGetValue(key, out cached) && cached != null)
				return cached;
			Object loaded = LoadUncached(path, type);
			if (loaded != null)
				cache[key] = loaded;
			return loaded;
		}

		static Object LoadUncached(string path, Type type)
		{
			string name = Path.GetFileName(path);
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				foreach (string extension in new[] { ".bytes", ".txt" })
				{
					string file = Path.Combine(Root, path + extension);
					if (File.Exists(file))
						return new TextAsset(File.ReadAllBytes(file)) { name = name };
				}
				if (type == typeof(TextAsset))
					return null;
			}
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject asset = Engine.CreatePlaceholderAsset(name);
				Action<GameObject> layout;
				if (layouts.TryGetValue(path, out layout))
					layout(asset);
				asset.placeholder = !wholePrefabs.Contains(path);
				return typeof(Component).IsAssignableFrom(type) ? (Object)asset.GetComponent(type) : asset;
			}
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
				return null;
			Object placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = name;
			return placeholder;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (string key in cache.Where(p => p.Value == (object)assetToUnload).Select(p => p.Key).ToList())
				cache.Remove(key);
		}

		internal static void ClearCache() { cache.Clear(); }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset() : this(new byte[0]) { }

		internal TextAsset(byte[] data) { this.data = data; }

		public byte[] bytes { get { return (byte[])data.Clone(); } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
		public override string ToString() { return text; }
	}

	/// <summary>Kept in a file in persistentDataPath, written on each change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				string file = FilePath;
				if (values == null || loadedFrom != file)
				{
					values = new Dictionary<string, string>();
					loadedFrom = file;
					if (File.Exists(file))
					{
						foreach (string line in File.ReadAllLines(file))
						{
							int tab = line.IndexOf('\t');
							if (tab > 0)
								values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
						}
					}
				}
				return values;
			}
		}

		static void Set(string key, string value)
		{
			Values[key] = value;
			Save();
		}

		static string Get(string key) { string v; return Values.TryGetValue(key, out v) ? v : null; }

		public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", CultureInfo.InvariantCulture)); }
		public static void SetString(string key, string value) { Set(key, value); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			int v;
			return int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			float v;
			return float.TryParse(Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }

		public static void Save()
		{
			File.WriteAllLines(FilePath, Values.Select(p => Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value)));
		}
	}
}
