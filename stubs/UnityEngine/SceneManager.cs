// Stand-in for UnityEngine.SceneManagement and AsyncOperation (Unity engine): scenes built by the host's builders,
// loaded at the end of a frame once activation is allowed.
using UnityEngine.Events;

namespace UnityEngine
{
	public class AsyncOperation
	{
		internal string sceneName;
		public bool allowSceneActivation { get; set; } = true;
		public bool isDone { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0 }

	public struct Scene { }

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

		internal static void RaiseLoaded() => sceneLoaded?.Invoke(new Scene(), LoadSceneMode.Single);
		internal static void Reset() => sceneLoaded = null;
	}
}
