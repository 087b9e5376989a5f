// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity engine): no Android host here; calls answer
// defaults, except the Superpowered plugin's external storage folders (setting EXTERNAL_STORAGE, '|'-joined as the plugin does).
using System;
using System.IO;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;
		public AndroidJavaObject(string className) { this.className = className; }

		public T Call<T>(string methodName, params object[] args) => Answer<T>(null);
		public T CallStatic<T>(string methodName, params object[] args) => Answer<T>(methodName);
		public T GetStatic<T>(string fieldName) => Answer<T>(null);
		public void Dispose() { }

		T Answer<T>(string method)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject("java.lang.Object");
			if (method == "onSuperpoweredSDCardDir" && className == "com.minonia.superpowered.MusicPlay")
			{
				string dirs = Environment.GetEnvironmentVariable("EXTERNAL_STORAGE");
				return string.IsNullOrEmpty(dirs) ? default(T) : (T)(object)string.Join("|", dirs.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries));
			}
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
