// Stand-in for the Unity engine (UnityEngine), which cannot run here: the log (to the console),
// gizmos (nothing is drawn), PlayerPrefs (in memory) and the platform the game runs on.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + message);
		}

		public static void LogException(Exception exception)
		{
			Console.Error.WriteLine("Exception: " + exception);
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
		/// <summary>
		/// Nothing is written; the values live only in memory, while Unity's Save writes them to
		/// disk.
		/// </summary>
		public static void Save() { }
		public static void SetString(string key, string value) { values[key] = value; }
		public static void SetInt(string key, int value) { values[key] = value; }

		public static string GetString(string key)
		{
			object value;
			return values.TryGetValue(key, out value) && value is string ? (string)value : "";
		}

		public static int GetInt(string key)
		{
			object value;
			return values.TryGetValue(key, out value) && value is int ? (int)value : 0;
		}
	}

	public enum RuntimePlatform
	{
		OSXPlayer,
		IPhonePlayer,
		LinuxPlayer,
		WebGLPlayer,
	}

	public static class Application
	{
		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.LinuxPlayer;
	}
}
