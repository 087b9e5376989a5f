// Stand-in for UnityEngine.GameObject (Unity engine): name, tag, active state, components, lifecycle on activation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isPrefab, dontDestroy;
		bool active = true;
		Transform tr;

		public GameObject(string name)
		{
			_name = name;
			isPrefab = Engine.prefabBuilding > 0;
			tr = new Transform();
			Attach(tr);
			if (!isPrefab) Engine.roots.Add(tr);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			Engine.ActiveChanged(this, was);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		internal void ReplaceTransform(Transform nt)
		{
			nt.CopyFrom(tr);
			components[Engine.IndexOf(components, tr)] = nt;
			tr = nt;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (!type.IsInstanceOfType(tr)) { var nt = (Transform)Activator.CreateInstance(type, true); nt.gameObject = this; ReplaceTransform(nt); }
				return tr;
			}
			// RequireComponent and DisallowMultipleComponent are not checked here. Unity adds the
			// required components and refuses a second copy of a component that disallows it.
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (var c in components) if (!c.destroyed && c is T t) return t;
			return default(T);
		}
		public T[] GetComponents<T>()
		{
			var l = new List<T>();
			foreach (var c in components) if (!c.destroyed && c is T t) l.Add(t);
			return l.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var l = new List<T>();
			Collect(this, includeInactive, l);
			return l.ToArray();
		}
		static void Collect<T>(GameObject g, bool inactive, List<T> l)
		{
			if (!inactive && !g.activeInHierarchy) return;
			foreach (var c in g.components) if (!c.destroyed && c is T t) l.Add(t);
			foreach (var ch in g.tr.children) Collect(ch.gameObject, inactive, l);
		}
	}
}
