// Stand-in for the Unity engine (the host program): application, scenes table, time, log, maths, device, saves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public static bool isEditor;
		public static int loadedLevel = -1;
		public static string loadedLevelName;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;

		// What the build's scene list would hold: the player registers each scene and its root components.
		public static void RegisterScene(int index, string name, params Type[] components)
		{
			Scene.table.Add(new Scene { index = index, name = name, components = components });
		}

		public static AsyncOperation LoadLevelAsync(int index) { return Load(Scene.table.FirstOrDefault(s => s.index == index)); }
		public static AsyncOperation LoadLevelAsync(string name) { return Load(Scene.table.FirstOrDefault(s => s.name == name)); }
		public static bool CanStreamedLevelBeLoaded(int index) { return Scene.table.Any(s => s.index == index); }
		public static bool CanStreamedLevelBeLoaded(string name) { return Scene.table.Any(s => s.name == name); }

		static AsyncOperation Load(Scene scene)
		{
			if (scene == null)
			{
				Debug.LogError("Scene couldn't be loaded: not in the build settings");
				return null;
			}
			return AsyncOperation.loading = new AsyncOperation { scene = scene };
		}

		/// <summary>
		/// The address is only logged here. Unity's OpenURL hands it to the device to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}

	public static class Time
	{
		public static float time;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("WARNING: " + message); }
		public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
	}

	public static class Mathf
	{
		public static int Max(int a, int b) { return Math.Max(a, b); }
		public static int Clamp(int value, int min, int max) { return Math.Clamp(value, min, max); }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0, 1); }
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random();
		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public static class Screen
	{
		public static int width = 1280, height = 720;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier = Environment.MachineName.ToLowerInvariant();
		public static string deviceModel = "Android stand-in";
	}

	// Kept in a JSON file, so that what is saved outlives a restart.
	public static class PlayerPrefs
	{
		public static string path = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				return values;
			}
		}

		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out var v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		/// <summary>
		/// Values reach the file only through Save in this stub. Unity also writes PlayerPrefs to
		/// disk when the application quits.
		/// </summary>
		public static void Save() { File.WriteAllText(path, JsonSerializer.Serialize(Values)); }
	}

	public class Texture : Object { }

	// Art is missing: a texture is blank and known by its name.
	public class Texture2D : Texture
	{
		/// <summary>
		/// The size is ignored in this stub. A Unity Texture2D keeps it in its width and height.
		/// </summary>
		public Texture2D(int width, int height) { }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}
}
