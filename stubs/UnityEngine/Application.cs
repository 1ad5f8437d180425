// Stand-in for the Unity engine's Application, Time, Debug, PlayerPrefs and Screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public static class Application
	{
		/// <summary>Folders the host sets before the first scene loads.</summary>
		public static string persistentDataPath = "", temporaryCachePath = "", streamingAssetsPath = "", dataPath = "";
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static bool isPlaying => true;
		/// <summary>
		/// Setting it changes nothing here: EngineLoop's step alone sets a frame's time, while
		/// Unity limits its frame rate to this value.
		/// </summary>
		public static int targetFrameRate = 30;
		public static string version = "1.0.0";
		/// <summary>
		/// Only logs the link, while Unity opens it on the device.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static bool HasProLicense() => true;

		/// <summary>Builds the root objects of a scene; the host sets it. Engine scenes are not part of the scripts.</summary>
		public static Action<string> sceneBuilder;

		public static void LoadLevel(string name) => Load(name, false);
		public static void LoadLevelAdditive(string name) => Load(name, true);
		public static AsyncOperation LoadLevelAsync(string name) => LoadAsync(name, false);
		public static AsyncOperation LoadLevelAdditiveAsync(string name) => LoadAsync(name, true);

		/// <summary>
		/// Loads the whole scene among the next frame's actions, so progress jumps from 0 to 1 and
		/// allowSceneActivation is never read, unlike Unity's load spread over frames.
		/// </summary>
		static AsyncOperation LoadAsync(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			Action a = null;
			a = () => { EngineLoop.frameActions.Remove(a); Load(name, additive); op.isDone = true; };
			EngineLoop.frameActions.Add(a);
			return op;
		}

		static void Load(string name, bool additive)
		{
			Debug.Log("Load scene " + name);
			if (!additive)
			{
				foreach (GameObject go in GameObject.roots.ToArray())
					if (!go.keepOnLoad) go.DestroyNow();
				EngineLoop.sceneScripts.Clear();
				Time.timeSinceLevelLoad = 0;
			}
			sceneBuilder?.Invoke(name);
		}
	}

	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; private set; }
		internal static void Advance(float step)
		{
			frameCount++;
			realtimeSinceStartup += step;
			deltaTime = step; time += deltaTime; timeSinceLevelLoad += deltaTime;
		}
		internal static void Reset() { time = deltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0; frameCount = 0; }
	}

	public static class Debug
	{
		/// <summary>Where the log goes; the host may point it elsewhere.</summary>
		public static TextWriter log = Console.Error;
		public static void Log(object message) => log.WriteLine(message);
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => log.WriteLine("Warning: " + message);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => log.WriteLine("Error: " + message);
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception e) => log.WriteLine("Exception: " + e);
		public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
	}

	/// <summary>Keeps its values in a file under Application.persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string loadedFrom;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(FilePath)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}
		/// <summary>
		/// Writes the whole file on every set, while Unity keeps changes in memory until Save or
		/// quitting.
		/// </summary>
		static void Set(string key, object v) { Values[key] = JsonSerializer.SerializeToElement(v); Save(); }
		public static void SetInt(string key, int v) => Set(key, v);
		public static void SetFloat(string key, float v) => Set(key, v);
		public static void SetString(string key, string v) => Set(key, v);
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int d) => Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : d;
		public static float GetFloat(string key) => GetFloat(key, 0f);
		public static float GetFloat(string key, float d) => Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : d;
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string d) => Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : d;
		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save()
		{
			if (values == null) return;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
		}
		/// <summary>Forgets what it read, so the next call reads the file again (a new start of the player).</summary>
		public static void Reload() { values = null; }
	}

	public static class Screen
	{
		public static int width = 640, height = 1136;
		public static float dpi = 326;
	}
}
