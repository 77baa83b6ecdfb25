// Stand-in for the Unity engine (not the engine's code): Application (scenes by name, persistent data
// folder, platform, language, OpenURL, Quit), AsyncOperation, Time, Debug, PlayerPrefs (a text file in
// the persistent data folder), Resources/TextAsset, Screen/Resolution, SystemInfo, Handheld,
// QualitySettings, Profiler, WWW (no network: ends with an error) and their enums.
//
// Application.persistentDataPath is $UNITY_PERSISTENT_DATA_PATH when set, else <temp>/vd_persistent;
// PlayerPrefs live in its file playerprefs.txt (one "key<TAB>type<TAB>value" a line, with \t, \n and \\
// escaped), read on first use and written by PlayerPrefs.Save() and Application.Quit().
// Application.OpenURL records the URL in Engine.OpenedUrls; Application.Quit sets Engine.QuitRequested
// and raises Engine.Quitting (the host ends the program).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		Android = 11,
		LinuxPlayer = 13
	}

	public enum SystemLanguage
	{
		Catalan = 3,
		Chinese = 6,
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Polish = 27,
		Russian = 30,
		Spanish = 34,
		Unknown = 42
	}

	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4
	}

	public enum AndroidActivityIndicatorStyle
	{
		DontShow = -1,
		Large = 0,
		InversedLarge = 1,
		Small = 2,
		InversedSmall = 3
	}

	public sealed class AsyncOperation : YieldInstruction
	{
		bool finished;

		public bool isDone { get { return finished; } }
		/// <summary>
		/// Only 0 or 1 here, unlike Unity, which reports values in between while a scene loads.
		/// </summary>
		public float progress { get { return finished ? 1f : 0f; } }

		internal void Finish() { finished = true; }
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }
		public static int loadedLevel { get; internal set; }
		public static int targetFrameRate = 30;

		static Application() { ResetState(); }

		internal static void ResetState()
		{
			loadedLevelName = "";
			loadedLevel = -1;
			targetFrameRate = 30;
		}

		// The change happens at the end of the current frame (the next Engine.Step if called outside one).
		public static void LoadLevel(string name) { Engine.RequestScene(name); }

		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestScene(name); }

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "vd_persistent");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// Always Android here, unlike Unity, which reports the platform the player actually runs
		/// on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		/// <summary>
		/// Always English here, unlike Unity, which reads the device's language setting.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

		public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); }

		public static void Quit() { Engine.Quit(); }
	}

	public static class Time
	{
		static double now;
		static double realNow;
		static float delta;
		static int frames;
		static float scale = 1f;

		internal static double timeD { get { return now; } }

		public static float time { get { return (float)now; } }
		public static float deltaTime { get { return delta; } }
		/// <summary>
		/// Grows only by the frame times passed to Advance, unlike Unity, where it follows the wall
		/// clock whether or not frames run.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)realNow; } }
		public static int frameCount { get { return frames; } }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value; }
		}

		internal static void Advance(float frameTime)
		{
			frames++;
			delta = frameTime * scale;
			now += delta;
			realNow += frameTime;
		}

		internal static void ResetState()
		{
			now = 0;
			realNow = 0;
			delta = 0;
			frames = 0;
			scale = 1f;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
	}

	public static class PlayerPrefs
	{
		const string FileName = "playerprefs.txt";
		static Dictionary<string, object> values;

		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null) Load();
				return values;
			}
		}

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		static void Load()
		{
			values = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath, Encoding.UTF8))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[0]);
				string value = Unescape(parts[2]);
				if (parts[1] == "int") values[key] = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
				else if (parts[1] == "float") values[key] = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
				else values[key] = value;
			}
		}

		internal static void DropCache() { values = null; }

		public static void Save()
		{
			StringBuilder text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in Values)
			{
				string type = pair.Value is int ? "int" : (pair.Value is float ? "float" : "string");
				string value = pair.Value is float ? ((float)pair.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
				text.Append(Escape(pair.Key)).Append('\t').Append(type).Append('\t').Append(Escape(value)).Append('\n');
			}
			File.WriteAllText(FilePath, text.ToString(), Encoding.UTF8);
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }

		public static void DeleteAll() { Values.Clear(); }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static void SetInt(string key, int value) { Values[key] = value; }

		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }

		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else b.Append(s[i]);
			}
			return b.ToString();
		}
	}

	public class TextAsset : Object
	{
		string content = "";

		public TextAsset() { }

		// For a host or test that registers a text resource.
		public TextAsset(string text) { content = text; }

		public string text { get { return content; } }

		internal override void CopyFrom(Object source, Cloner cloner) { content = ((TextAsset)source).content; }
	}

	public static class Resources
	{
		static readonly string[] TextExtensions = { ".xml", ".txt", ".bytes", ".json" };

		// A registered object, else a text file under Engine.resourcesFolder, else Engine.resourceFallback.
		public static Object Load(string path)
		{
			Object registered;
			if (Engine.resources.TryGetValue(path, out registered) && registered) return registered;
			foreach (string extension in TextExtensions)
			{
				string file = Path.Combine(Engine.resourcesFolder, path + extension);
				if (File.Exists(file))
				{
					TextAsset asset = new TextAsset(File.ReadAllText(file, Encoding.UTF8));
					asset.name = Path.GetFileName(path);
					return asset;
				}
			}
			return Engine.resourceFallback != null ? Engine.resourceFallback(path) : null;
		}

		/// <summary>
		/// Both do nothing here, unlike Unity, which frees the memory of the given asset or of
		/// assets nothing references.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }

		public static void UnloadUnusedAssets() { }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }

		public override string ToString() { return width + " x " + height; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		static int screenWidth;
		static int screenHeight;

		public static bool fullScreen;
		public static float dpi;
		public static ScreenOrientation orientation;
		public static bool autorotateToPortrait;
		public static bool autorotateToPortraitUpsideDown;
		public static bool autorotateToLandscapeLeft;
		public static bool autorotateToLandscapeRight;
		public static bool showCursor;
		public static int sleepTimeout;

		static Screen() { ResetState(); }

		internal static void ResetState()
		{
			// Fixed values here, unlike Unity, which reads the size, density and orientation from
			// the device's display.
			screenWidth = 1920;
			screenHeight = 1080;
			fullScreen = true;
			dpi = 160f;
			orientation = ScreenOrientation.LandscapeLeft;
			autorotateToPortrait = false;
			autorotateToPortraitUpsideDown = false;
			autorotateToLandscapeLeft = true;
			autorotateToLandscapeRight = true;
			showCursor = true;
			sleepTimeout = SleepTimeout.SystemSetting;
		}

		public static int width { get { return screenWidth; } }
		public static int height { get { return screenHeight; } }

		// The display's modes, smallest first; the current size is among them.
		public static Resolution[] resolutions
		{
			get
			{
				List<Resolution> list = new List<Resolution>();
				int[,] sizes = { { 800, 480 }, { 1024, 600 }, { 1280, 720 }, { 1920, 1080 } };
				bool current = false;
				for (int i = 0; i < sizes.GetLength(0); i++)
				{
					if (!current && (sizes[i, 0] > screenWidth || (sizes[i, 0] == screenWidth && sizes[i, 1] >= screenHeight)))
					{
						if (sizes[i, 0] != screenWidth || sizes[i, 1] != screenHeight) list.Add(new Resolution { width = screenWidth, height = screenHeight });
						current = true;
					}
					list.Add(new Resolution { width = sizes[i, 0], height = sizes[i, 1] });
				}
				if (!current) list.Add(new Resolution { width = screenWidth, height = screenHeight });
				return list.ToArray();
			}
		}

		// A size that is not positive is refused: the screen keeps its size.
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			if (width <= 0 || height <= 0) return;
			screenWidth = width;
			screenHeight = height;
			fullScreen = fullscreen;
		}
	}

	public static class SystemInfo
	{
		// Stable for this machine: derived from the machine and user names.
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}

	public static class Handheld
	{
		public static AndroidActivityIndicatorStyle activityIndicatorStyle = AndroidActivityIndicatorStyle.DontShow;
		public static bool activityIndicatorShown;

		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { activityIndicatorStyle = style; }
		/// <summary>
		/// Only sets a flag here and nothing is drawn, unlike on a device, where a spinning
		/// indicator appears.
		/// </summary>
		public static void StartActivityIndicator() { activityIndicatorShown = true; }
		public static void StopActivityIndicator() { activityIndicatorShown = false; }
	}

	public static class QualitySettings
	{
		static readonly string[] levels = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int level = 3;

		internal static void ResetState() { level = 3; }

		public static int GetQualityLevel() { return level; }
		/// <summary>
		/// applyExpensiveChanges is ignored here, unlike Unity, which uses it to decide whether
		/// costly settings such as anti-aliasing are applied.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Math.Max(0, Math.Min(levels.Length - 1, index)); }
		public static void IncreaseLevel(bool applyExpensiveChanges) { SetQualityLevel(level + 1, applyExpensiveChanges); }
		public static void DecreaseLevel(bool applyExpensiveChanges) { SetQualityLevel(level - 1, applyExpensiveChanges); }
	}

	public static class Profiler
	{
		/// <summary>
		/// The managed heap's size here, unlike Unity, whose profiler counts the engine's own
		/// allocations.
		/// </summary>
		public static uint GetTotalAllocatedMemory() { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); }
	}

	// No network here: every request ends at once with an error.
	public sealed class WWW
	{
		readonly string requested;

		public WWW(string url) { requested = url; }

		public string url { get { return requested; } }
		public bool isDone { get { return true; } }
		public string text { get { return ""; } }
		public string error { get { return "Could not resolve host: no network"; } }
	}
}
