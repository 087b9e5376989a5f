// Stand-in for UnityEngine.Transform (Unity engine): parent/children, sibling order, '/' path Find,
// local and world position/rotation/scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp = Vector3.zero, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		protected internal Transform() { }

		internal void CopyFrom(Transform o)
		{
			lp = o.lp; lr = o.lr; ls = o.ls; parentT = o.parentT;
			children.AddRange(o.children);
			foreach (var c in children) c.parentT = this;
			var list = parentT != null ? parentT.children : Engine.roots;
			int i = Engine.IndexOf(list, o);
			if (i >= 0) list[i] = this;
		}

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Vector3 position
		{
			get => parentT == null ? lp : parentT.position + parentT.rotation * Vector3.Scale(parentT.lossyScale, lp);
			set => lp = parentT == null ? value : Div(Quaternion.Inverse(parentT.rotation) * (value - parentT.position), parentT.lossyScale);
		}
		public Quaternion rotation
		{
			get => parentT == null ? lr : parentT.rotation * lr;
			set => lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}
		public Vector3 lossyScale => parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls);
		/// <summary>
		/// Set-only here: the value becomes a world rotation through Euler. Unity's eulerAngles can
		/// also be read.
		/// </summary>
		public Vector3 eulerAngles { set => rotation = Quaternion.Euler(value); }
		static Vector3 Div(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);

		public void Rotate(Vector3 eulers, Space relativeTo = Space.Self) => Turn(Quaternion.Euler(eulers), relativeTo);
		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) => Turn(Quaternion.AngleAxis(angle, axis), relativeTo);
		void Turn(Quaternion q, Space s)
		{
			if (s == Space.Self) lr = lr * q;
			else rotation = q * rotation;
		}

		public Transform parent => parentT;
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (ReferenceEquals(p, parentT)) return;
			Vector3 wp = position, sc = lossyScale;
			Quaternion wr = rotation;
			bool was = gameObject.activeInHierarchy;
			Engine.Remove(parentT != null ? parentT.children : Engine.roots, this);
			parentT = p;
			if (p != null) p.children.Add(this); else if (!gameObject.isPrefab) Engine.roots.Add(this);
			if (worldPositionStays) { position = wp; rotation = wr; ls = p == null ? sc : Div(sc, p.lossyScale); }
			Engine.ActiveChanged(gameObject, was);
		}

		List<Transform> Siblings => parentT != null ? parentT.children : Engine.roots;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public void SetSiblingIndex(int index)
		{
			var s = Siblings;
			if (Engine.IndexOf(s, this) < 0) return;
			Engine.Remove(s, this);
			s.Insert(System.Math.Clamp(index, 0, s.Count), this);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/'))
			{
				Transform next = null;
				foreach (var c in t.children) if (c.gameObject._name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
	}
}
