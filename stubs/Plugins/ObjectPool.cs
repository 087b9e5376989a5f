// Stand-in for ObjectPool (object-pooling plugin): Recycle returns the object to the pool, i.e. deactivates it.
using UnityEngine;

public static class ObjectPool
{
	public static void Recycle<T>(this T obj) where T : Component { obj.gameObject.SetActive(false); }
}
