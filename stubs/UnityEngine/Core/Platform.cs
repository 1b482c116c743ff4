// Stand-in for the Unity engine (UnityEngine.Random, Screen, Application, RuntimePlatform, PlayerPrefs): a fixed 1920x1080 screen, prefs in memory, Quit only noted.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_random = new System.Random(0);

		// max excluded, as Unity's int Range
		public static int Range(int min, int max)
		{
			if (min >= max) return min;
			return s_random.Next(min, max);
		}

		// max included, as Unity's float Range
		public static float Range(float min, float max)
		{
			return min + (float)s_random.NextDouble() * (max - min);
		}

		public static float value { get { return (float)s_random.NextDouble(); } }

		internal static void ResetState() { s_random = new System.Random(0); }
	}

	public static class Screen
	{
		public static int width { get { return 1920; } }

		public static int height { get { return 1080; } }
	}

	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		LinuxPlayer = 13,
		WebGLPlayer = 17
	}

	public static class Application
	{
		// the folder that holds Resources, as Unity's Assets folder does
		public static string dataPath
		{
			get
			{
				string root = Resources.Root;
				string parent = root == null ? null : Path.GetDirectoryName(root.TrimEnd('/', '\\'));
				return (parent ?? AppContext.BaseDirectory).Replace('\\', '/');
			}
		}

		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

		// the player closes; the start reads isQuitting (not Unity API) and stops
		public static void Quit() { isQuitting = true; }

		public static bool isQuitting { get; internal set; }

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
				if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_prefs = new Dictionary<string, object>();

		public static int GetInt(string key)
		{
			object v;
			return s_prefs.TryGetValue(key, out v) && v is int ? (int)v : 0;
		}

		public static void SetInt(string key, int value) { s_prefs[key] = value; }

		public static string GetString(string key)
		{
			object v;
			return s_prefs.TryGetValue(key, out v) && v is string ? (string)v : "";
		}

		public static void SetString(string key, string value) { s_prefs[key] = value ?? ""; }

		internal static void DeleteAll() { s_prefs.Clear(); }
	}
}
