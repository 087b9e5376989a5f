// Stand-in for Firebase.FirebaseApp (Firebase Unity SDK): the dependencies are always available here; and for
// Firebase.Extensions.TaskExtension: ContinueWithOnMainThread runs the continuation on the engine's loop (next frame).
using System;
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus { Available }

	public static class FirebaseApp
	{
		/// <summary>
		/// Always Available here; the real check can report failure.
		/// </summary>
		public static Task<DependencyStatus> CheckAndFixDependenciesAsync() => Task.FromResult(DependencyStatus.Available);
	}
}

namespace Firebase.Extensions
{
	public static class TaskExtension
	{
		public static Task ContinueWithOnMainThread(this Task task, Action<Task> continuation) => task.ContinueWith(continuation, UnityEngine.Engine.scheduler);
		public static Task ContinueWithOnMainThread<T>(this Task<T> task, Action<Task<T>> continuation) => task.ContinueWith(continuation, UnityEngine.Engine.scheduler);
	}
}
