// Stand-in for UnityEngine.Collider and BoxCollider (Unity engine): axis-aligned boxes in world space for trigger overlaps.
using System;

namespace UnityEngine
{
	public abstract class Collider : Component
	{
		internal abstract (Vector3 min, Vector3 max) WorldBox();
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override (Vector3 min, Vector3 max) WorldBox()
		{
			Vector3 s = transform.lossyScale, c = transform.position + Vector3.Scale(center, s);
			var h = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
			return (c - h, c + h);
		}
	}
}
