// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and the coroutine yield types (Unity engine).
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal bool awoken, enabledCalled, started;
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		/// <summary>
		/// Any string is compared here, while Unity reports an error for a tag that is not defined
		/// in its tag list.
		/// </summary>
		public bool CompareTag(string t) => gameObject.tag == t;
		public T GetComponent<T>() => gameObject.GetComponent<T>();

		internal virtual bool IsEnabled => true;
		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }
	}

	public class Behaviour : Component
	{
		bool on = true;
		internal override bool IsEnabled => on;
		public bool enabled
		{
			get => on;
			set { if (on == value) return; on = value; Engine.EnabledChanged(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(this, routine, null);
		public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, null, routine);
		public void StopAllCoroutines() => Engine.StopCoroutine(this, null, null);
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal int kind, frame; // kind: 0 next frame, 1 seconds, 2 end of frame, 3 child, 4 until done
		internal double until;
		internal Func<bool> ready;
		internal Coroutine parent;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame { }
}
