// Stand-in for UnityEngine.Collider and BoxCollider (Unity engine): axis-aligned boxes in world space for trigger overlaps.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		internal virtual (Vector3 min, Vector3 max) WorldBox() => (transform.position, transform.position);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override (Vector3 min, Vector3 max) WorldBox()
		{
			Vector3 s = transform.lossyScale, c = transform.position + Vector3.Scale(center, s);
			var h = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
			return (c - h, c + h);
		}
	}
}
