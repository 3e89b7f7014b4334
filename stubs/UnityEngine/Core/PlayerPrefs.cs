// Stand-in for the Unity engine (UnityEngine): PlayerPrefs (in memory; saved as JSON in Application.persistentDataPath)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "playerprefs.json";
		static Dictionary<string, object> values;

		static Dictionary<string, object> Values
		{
			get { if (values == null) Reload(); return values; }
		}

		/// <summary>
		/// Unity keeps prefs in a platform store, such as the Windows registry or a macOS plist,
		/// but this stub keeps them in a single JSON file under Application.persistentDataPath.
		/// </summary>
		internal static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

		internal static void Reload()
		{
			values = new Dictionary<string, object>();
			try
			{
				if (!File.Exists(FilePath)) return;
				Dictionary<string, string[]> raw = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath));
				if (raw == null) return;
				foreach (KeyValuePair<string, string[]> e in raw)
				{
					if (e.Value == null || e.Value.Length != 2) continue;
					switch (e.Value[0])
					{
						case "int": values[e.Key] = int.Parse(e.Value[1], CultureInfo.InvariantCulture); break;
						case "float": values[e.Key] = float.Parse(e.Value[1], CultureInfo.InvariantCulture); break;
						default: values[e.Key] = e.Value[1]; break;
					}
				}
			}
			catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
		}

		public static void Save()
		{
			Dictionary<string, string[]> raw = new Dictionary<string, string[]>();
			foreach (KeyValuePair<string, object> e in Values)
			{
				if (e.Value is int) raw[e.Key] = new[] { "int", ((int)e.Value).ToString(CultureInfo.InvariantCulture) };
				else if (e.Value is float) raw[e.Key] = new[] { "float", ((float)e.Value).ToString("R", CultureInfo.InvariantCulture) };
				else raw[e.Key] = new[] { "string", (string)e.Value };
			}
			try
			{
				string path = FilePath, temp = path + ".tmp";
				File.WriteAllText(temp, JsonSerializer.Serialize(raw, new JsonSerializerOptions { WriteIndented = true }));
				File.Move(temp, path, true);
			}
			catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not write " + FilePath + ": " + e.Message); }
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }

		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
	}
}
