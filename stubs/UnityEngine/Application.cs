// Stand-in for UnityEngine's Time, Application, Screen, SystemInfo and Debug: fixed-step time, scenes through Engine, folders and the log.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		internal static int frameCountValue;
		internal static float deltaTimeValue;

		public static float time { get { return (float)(Engine.InFixedStep ? Engine.FixedTime : Engine.GameTime); } }
		public static float deltaTime { get { return Engine.InFixedStep ? fixedDeltaTime : deltaTimeValue; } }
		public static float unscaledDeltaTime { get { return frameCountValue == 0 ? 0f : Engine.FrameTime; } }
		public static float unscaledTime { get { return (float)Engine.UnscaledTime; } }
		public static float realtimeSinceStartup { get { return (float)Engine.UnscaledTime; } }
		public static float timeSinceLevelLoad { get { return (float)(Engine.GameTime - Engine.LevelLoadTime); } }
		public static float fixedTime { get { return (float)Engine.FixedTime; } }
		public static float smoothDeltaTime { get { return deltaTimeValue; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get { return frameCountValue; } }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, Chinese = 6, Unknown = 42 }

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		internal static string loadedLevelNameValue = "";
		internal static int loadedLevelValue = -1;
		static string persistentPath;
		static string cachePath;

		/// <summary>This stand-in runs on a desktop: the phones' branches are not taken.</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static bool isEditor { get { return false; } }
		public static bool isMobilePlatform { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string loadedLevelName { get { return loadedLevelNameValue; } }
		public static int loadedLevel { get { return loadedLevelValue; } }
		public static int levelCount { get { return Engine.SceneCount; } }
		public static bool isLoadingLevel { get { return Engine.IsLoading; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		/// <summary>
		/// Always English in this stub, while Unity reports the language of the operating system.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		/// <summary>No network is reached from here.</summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }

		/// <summary>
		/// The game's save folder: under the user's home by default. Tests point it elsewhere with
		/// SetDataFolders (a stand-in member, not Unity's).
		/// </summary>
		public static string persistentDataPath { get { return Folder(ref persistentPath, "data"); } }
		public static string temporaryCachePath { get { return Folder(ref cachePath, "cache"); } }

		public static void SetDataFolders(string persistent, string temporary)
		{
			persistentPath = persistent;
			cachePath = temporary;
		}

		static string Folder(ref string path, string leaf)
		{
			if (path == null)
				path = Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".survival-standin", leaf);
			Directory.CreateDirectory(path);
			return path;
		}

		public static void LoadLevel(string name) { Engine.RequestLoad(name, false); }
		public static void LoadLevel(int index) { Engine.RequestLoad(Engine.SceneName(index), false); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(name, true); }
		public static AsyncOperation LoadLevelAsync(int index) { return Engine.RequestLoad(Engine.SceneName(index), true); }

		/// <summary>
		/// Only logs the URL in this stub, while Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

		public static void Quit() { Engine.QuitRequested = true; }
	}

	public static class Screen
	{
		/// <summary>
		/// Width and height stay 1024x768 until SetResolution changes them, and they change at
		/// once; Unity reports the window's actual size, and a SetResolution call takes effect only
		/// after the frame ends.
		/// </summary>
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		/// <summary>
		/// A fixed 96 in this stub, while Unity reports the display's dpi, or 0 when it is unknown.
		/// </summary>
		public static float dpi { get { return 96f; } }
		public static int sleepTimeout { get; set; }
		public static bool fullScreen { get; set; }

		public static void SetResolution(int newWidth, int newHeight, bool full)
		{
			width = newWidth;
			height = newHeight;
			fullScreen = full;
		}
	}

	public static class SystemInfo
	{
		/// <summary>A stable id of this machine and user, as a device id is.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}

		public static string deviceModel { get { return "Desktop"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static string graphicsDeviceName { get { return "None (stand-in)"; } }
		public static string operatingSystem { get { return Environment.OSVersion.VersionString; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		/// <summary>
		/// Fixed at 4096 MB in this stub, while Unity reports the machine's actual memory.
		/// </summary>
		public static int systemMemorySize { get { return 4096; } }
		public static int graphicsMemorySize { get { return 512; } }
	}

	public static class Debug
	{
		/// <summary>
		/// Always true in this stub, while Unity gives true only in a development build or the
		/// editor.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		public static void Log(object message) { Write("", message); }
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Exception: ", exception); }
		public static void LogException(Exception exception, Object context) { Write("Exception: ", exception); }
		public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error: ", string.Format(format, args)); }

		/// <summary>The player log: one line each, on standard error, apart from the screen.</summary>
		static void Write(string level, object message)
		{
			Console.Error.WriteLine("[log] " + level + (message == null ? "Null" : message.ToString()));
		}

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void Break() { }
	}
}
