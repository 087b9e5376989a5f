// Stand-in for UnityEngine.SceneManagement and AsyncOperation (Unity engine): scenes built by the host's builders,
// loaded at the end of a frame once activation is allowed.
using UnityEngine.Events;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		bool done;
		public bool allowSceneActivation { get; set; } = true;
		public bool isDone => done;
		public float progress => done ? 1f : 0.9f;
		internal void Complete() => done = true;
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		public string name { get; }
		internal Scene(string name) { this.name = name; }
	}

	public static class SceneManager
	{
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			var op = new AsyncOperation { sceneName = sceneName };
			Engine.loads.Add(op);
			return op;
		}

		internal static void RaiseLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
		internal static void Reset() => sceneLoaded = null;
	}
}
