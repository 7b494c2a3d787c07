// Stand-in for the Unity engine's runtime services: Time, Input, Screen, Application, Debug,
// PlayerPrefs, Resources, SystemInfo, NotificationServices and the platform enums. Headless: Debug
// prints to standard output, PlayerPrefs persist to one file, Resources reads text assets from the
// repository's Resources/ folder and gives blank placeholders for art, input is what the host
// sets, the phone's push device token is one made for the PlayerPrefs folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static readonly DateTime started = DateTime.Now;
		public static float deltaTime { get { return 1f / 30f; } }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1;
		public static float realtimeSinceStartup { get { return (float)(DateTime.Now - started).TotalSeconds; } }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>Input for this frame, as the host sets it (screen pixels, origin bottom left).</summary>
	public static class Input
	{
		static readonly bool[] buttons = new bool[3], before = new bool[3];
		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static void SetMouseButton(int button, bool down) { buttons[button] = down; }
		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttons[button] && !before[button]; }
		public static bool GetMouseButtonUp(int button) { return !buttons[button] && before[button]; }
		/// <summary>Called by the host after each frame: this frame's buttons become the last ones.</summary>
		public static void EndFrame() { Array.Copy(buttons, before, buttons.Length); }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Screen
	{
		public static int width { get; set; } = 960;
		public static int height { get; set; } = 640;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string loadedLevelName { get; internal set; } = "";
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.LoadLevel(name, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.LoadLevel(name, true); }
		public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }
		/// <summary>Only logs: quitting is the host's call.</summary>
		public static void Quit() { Debug.Log("[Application] Quit"); }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
	}

	/// <summary>Kept in one JSON file in the folder that GAME_PREFS_DIR names (default: ./playerprefs).</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		internal static string Folder
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_PREFS_DIR");
				return string.IsNullOrEmpty(dir) ? "playerprefs" : dir;
			}
		}
		static string File { get { return Path.Combine(Folder, "playerprefs.json"); } }
		static string loadedFrom;

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null || loadedFrom != File)
				{
					loadedFrom = File;
					values = System.IO.File.Exists(loadedFrom)
						? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(System.IO.File.ReadAllText(loadedFrom))
						: new Dictionary<string, JsonElement>();
				}
				return values;
			}
		}
		static void Set(string key, object value)
		{
			Values[key] = JsonSerializer.SerializeToElement(value);
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(loadedFrom)));
			System.IO.File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values));
		}

		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static string GetString(string key) { JsonElement e; return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.String ? e.GetString() : ""; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { JsonElement e; return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (int)e.GetDouble() : defaultValue; }
		public static float GetFloat(string key) { JsonElement e; return Values.TryGetValue(key, out e) && e.ValueKind == JsonValueKind.Number ? (float)e.GetDouble() : 0; }
		public static void DeleteAll()
		{
			Values.Clear();
			if (System.IO.File.Exists(loadedFrom)) System.IO.File.Delete(loadedFrom);
		}
		/// <summary>Drops what was read, so the file is read again (a new run).</summary>
		public static void Reload() { values = null; }
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	/// <summary>Text assets from the folder that GAME_RESOURCES_DIR names (default: the repository's
	/// Resources/); any other asset type comes back as a blank placeholder of that type, but for a name
	/// that no asset has (a sentence).</summary>
	public static class Resources
	{
		public static string Folder
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
				if (!string.IsNullOrEmpty(dir)) return dir;
				foreach (System.Reflection.AssemblyMetadataAttribute a in typeof(Resources).Assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyMetadataAttribute), false))
					if (a.Key == "RepositoryRoot") return Path.Combine(a.Value, "Resources");
				return "Resources";
			}
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			if (type == typeof(TextAsset))
			{
				foreach (string ext in new[] { ".txt", ".bytes", ".json", ".csv" })
				{
					string file = Path.Combine(Folder, path + ext);
					if (System.IO.File.Exists(file)) return new TextAsset { name = Path.GetFileName(path), text = System.IO.File.ReadAllText(file) };
				}
				return null;
			}
			if (type == typeof(Object) || type.IsAbstract || typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject)) return null;
			// A sentence (spaces, non-ASCII letters) names no asset: nothing is found there, as in the
			// engine, and PopupManager shows such a message as text.
			foreach (char ch in Path.GetFileName(path))
				if (ch > 127 || char.IsWhiteSpace(ch)) return null;
			Object placeholder = (Object)Activator.CreateInstance(type, true);
			placeholder.name = Path.GetFileName(path);
			return placeholder;
		}
		public static void UnloadAsset(Object asset) { }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Headless"; } }
		public static string operatingSystem { get { return "Headless OS 1.0"; } }
		public static string processorType { get { return Environment.ProcessorCount + " cores"; } }
		public static int systemMemorySize { get { return 1024; } }
	}

	[Flags]
	public enum RemoteNotificationType { Badge = 1, Sound = 2, Alert = 4 }

	/// <summary>The phone's push notices: once registered, the device token is there, one made for
	/// the save's folder (SHA-256 of the PlayerPrefs folder's full path): each save is its own phone.</summary>
	public static class NotificationServices
	{
		public static byte[] deviceToken { get; internal set; }
		public static void RegisterForRemoteNotificationTypes(RemoteNotificationType notificationTypes)
		{
			deviceToken = SHA256.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(PlayerPrefs.Folder)));
		}
	}

	public enum iPhoneGeneration { Unknown, iPhone5, iPodTouch5Gen, iPad1Gen, iPad2Gen, iPad3Gen, iPad4Gen, iPadMini1Gen, iPadUnknown }

	public static class iPhone
	{
		public static iPhoneGeneration generation { get { return iPhoneGeneration.Unknown; } }
	}

	public static class GUI
	{
		/// <summary>Nothing is drawn headless, so no GUI button is ever pressed.</summary>
		public static bool Button(Rect position, string text) { return false; }
	}
}
