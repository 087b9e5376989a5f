// Stand-in for UnityEngine.Object (Unity engine): Unity's null for destroyed objects, Destroy at the end of the frame,
// DontDestroyOnLoad, Instantiate as the serializer clones.

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		internal string _name = "";

		public string name
		{
			get { return this is Component c ? (c.gameObject != null ? c.gameObject._name : "") : _name; }
			set { if (this is Component c) c.gameObject._name = value; else _name = value; }
		}

		static bool Same(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator ==(Object a, Object b) => Same(a, b);
		public static bool operator !=(Object a, Object b) => !Same(a, b);
		public static implicit operator bool(Object o) => !Same(o, null);
		public override bool Equals(object other) => other is Object o ? Same(this, o) : other == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();

		public static void Destroy(Object obj) { if (!Same(obj, null)) Engine.QueueDestroy(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			Transform t = target is GameObject g ? g.transform : (target as Component)?.transform;
			if (t == null) return;
			while (t.parent != null) t = t.parent;
			t.gameObject.dontDestroy = true;
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, true);
	}
}
