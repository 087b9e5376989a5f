// Stand-in for the Unity player itself (Unity engine): what the host program drives — scenes and prefabs to register,
// frames, pointer input, pause and quit.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static event Action OnReset;
		public static readonly List<string> OpenedUrls = new List<string>();
		public static bool HasQuit => Engine.hasQuit;
		public static string ActiveSceneName => Engine.activeScene;

		public static void Reset()
		{
			Engine.Reset();
			Resources.assets.Clear();
			Input.Reset();
			OpenedUrls.Clear();
			SceneManager.Reset();
			Application.Reset();
			PlayerPrefs.LoadFromDisk();
			OnReset?.Invoke();
		}

		public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;
		public static void RegisterPrefab(string path, Func<GameObject> build) => Engine.prefabBuilders[path] = build;
		public static void RegisterAsset(string path, Object asset) => Resources.assets[path] = asset;
		public static void LoadScene(string name) => SceneManager.LoadScene(name);

		public static void Frame() => Engine.Frame();
		public static void Run(float seconds)
		{
			double end = Engine.time + seconds - 1e-6;
			while (Engine.time < end && !Engine.hasQuit) Engine.Frame();
		}

		public static void Post(Action action) => Engine.scheduler.queue.Enqueue(action);
		public static void Quit() => Engine.Quit();
		public static void Pause(bool paused) => Engine.Pause(paused);

		public static void PointerDown(float x, float y) { Input.Press(x, y); Engine.QueuePointer(true, new Vector2(x, y)); }
		public static void PointerMove(float x, float y) => Input.Move(x, y);
		public static void PointerUp() { Input.Release(); Engine.QueuePointer(false, Input.mousePosition); }

		public static IEnumerable<GameObject> RootObjects() => Engine.RootObjects();
		public static GameObject Find(string path)
		{
			var parts = path.TrimStart('/').Split('/', 2);
			foreach (var g in Engine.RootObjects())
			{
				if (g.name != parts[0]) continue;
				if (parts.Length == 1) return g;
				var t = g.transform.Find(parts[1]);
				if (t != null) return t.gameObject;
			}
			return null;
		}
	}
}
