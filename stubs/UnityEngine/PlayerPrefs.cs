// Stand-in for UnityEngine.PlayerPrefs (Unity engine): int/float/string store kept in <persistentDataPath>/playerprefs.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static readonly object gate = new object();
		static Store store;
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true, NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals };

		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

		// (Re)reads the file of the current persistentDataPath; EngineHost.Reset calls it.
		public static void LoadFromDisk()
		{
			lock (gate)
			{
				store = new Store();
				try
				{
					if (File.Exists(FilePath)) store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath), options) ?? new Store();
				}
				catch (Exception e) { Console.WriteLine("PlayerPrefs: cannot read " + FilePath + ": " + e.Message); }
			}
		}

		static Store S { get { if (store == null) LoadFromDisk(); return store; } }

		static void Set<T>(Dictionary<string, T> d, string key, T value)
		{
			lock (gate) { var s = S; s.ints.Remove(key); s.floats.Remove(key); s.strings.Remove(key); d[key] = value; }
		}
		static T Get<T>(Func<Store, Dictionary<string, T>> d, string key, T def)
		{
			lock (gate) return d(S).TryGetValue(key, out T v) ? v : def;
		}

		public static void SetInt(string key, int value) => Set(S.ints, key, value);
		public static void SetFloat(string key, float value) => Set(S.floats, key, value);
		public static void SetString(string key, string value) => Set(S.strings, key, value ?? "");
		public static int GetInt(string key, int defaultValue = 0) => Get(s => s.ints, key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(s => s.floats, key, defaultValue);
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Get(s => s.strings, key, defaultValue);
		public static bool HasKey(string key) { lock (gate) return S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key); }
		public static void DeleteKey(string key) { lock (gate) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); } }
		public static void DeleteAll() { lock (gate) store = new Store(); }

		public static void Save()
		{
			lock (gate)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
				// The whole store is rewritten as one indented JSON file on each Save, while Unity
				// keeps prefs in the platform's own store, such as the registry, a plist or shared
				// preferences.
				File.WriteAllText(FilePath, JsonSerializer.Serialize(S, options));
			}
		}
	}
}
