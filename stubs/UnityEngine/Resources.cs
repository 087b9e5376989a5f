// Stand-in for UnityEngine.Resources and TextAsset (Unity engine): prefabs and assets (materials) the host registered
// under a path, else text files from <dataPath>/Resources/<path>.*; other art is absent (null).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal TextAsset(string name, string text) { _name = name; this.text = text; }
		public string text { get; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		static Object Load(string path, Type type)
		{
			Object asset = assets.TryGetValue(path, out Object a) ? a : Engine.LoadPrefab(path);
			if (asset != null) return type.IsInstanceOfType(asset) ? asset : null;
			// Unregistered non-text types give null here; Unity loads any asset kind.
			if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
			string dir = Path.Combine(Application.dataPath, "Resources", Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(path);
			foreach (var f in Directory.GetFiles(dir, name + ".*"))
				if (Path.GetFileNameWithoutExtension(f) == name) return new TextAsset(name, File.ReadAllText(f));
			return null;
		}
	}
}
