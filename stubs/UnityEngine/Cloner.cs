// Stand-in for Unity's Instantiate (Unity engine): clones a GameObject tree as the serializer does — new component
// instances (field initializers run), serialized fields copied, references into the clone remapped, [Serializable]
// objects, arrays and lists deep-copied, other engine references kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Assembly engine = typeof(Object).Assembly;

		internal static Object Instantiate(Object original, Transform parent, bool hasParent)
		{
			if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			// Only a GameObject or a Component can be cloned here, because any other Object fails
			// this cast. Unity's Instantiate also clones other Objects, such as a
			// ScriptableObject.
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Engine.RunBuild(() =>
			{
				var pairs = new List<(Component, Component)>();
				var root = CloneTree(src, map, pairs);
				root._name = src._name + "(Clone)";
				foreach (var (a, b) in pairs) CopyComponent(a, b, map);
				var t = root.transform;
				if (hasParent) t.SetParent(parent, false);
				else { t.position = src.transform.position; t.rotation = src.transform.rotation; }
			});
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
		{
			var g = new GameObject(src._name) { tag = src.tag };
			g.SetActive(src.activeSelf);
			map[src] = g;
			foreach (var c in src.components)
			{
				if (c.destroyed) continue;
				Component d;
				if (c is Transform) d = g.AddComponent(c.GetType());
				else { d = (Component)New(c.GetType()); g.Attach(d); Engine.ComponentAdded(d); }
				map[c] = d;
				pairs.Add((c, d));
			}
			foreach (var ch in src.transform.children)
				if (!ch.gameObject.destroyed) CloneTree(ch.gameObject, map, pairs).transform.SetParent(g.transform, false);
			return g;
		}

		static void CopyComponent(Component a, Component b, Dictionary<object, object> map)
		{
			if (a is Transform ta)
			{
				var tb = (Transform)b;
				tb.localPosition = ta.localPosition; tb.localRotation = ta.localRotation; tb.localScale = ta.localScale;
			}
			if (a is Behaviour ba) ((Behaviour)b).enabled = ba.enabled;
			CopyFields(a, b, map, 0);
		}

		static object New(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}

		static bool IsBase(Type t) => t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component)
			|| t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);

		// Fields declared by the engine stand-ins are copied unless [NonSerialized]; game fields as Unity serializes them.
		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			for (Type t = src.GetType(); !IsBase(t); t = t.BaseType)
			{
				bool own = t.Assembly == engine;
				foreach (var f in t.GetFields(Fields))
				{
					if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!own && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !Serialized(f.FieldType))) continue;
					object v = f.GetValue(src);
					f.SetValue(dst, v == null && !own ? Empty(f.FieldType, depth) : Clone(v, map, depth + 1));
				}
			}
		}

		static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

		static bool Serialized(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && !IsList(t.GetElementType()) && Serialized(t.GetElementType());
			if (IsList(t)) { var e = t.GetGenericArguments()[0]; return !e.IsArray && !IsList(e) && Serialized(e); }
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericType || t.IsInterface) return false;
			if (t.IsValueType && t.Assembly == engine) return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
		}

		// Unity's serializer never leaves these null in a clone.
		static object Empty(Type t, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (IsList(t)) return Activator.CreateInstance(t);
			if (!t.IsValueType && !typeof(Object).IsAssignableFrom(t) && depth < 7) return New(t);
			return null;
		}

		static object Clone(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (depth > 10) return null;
			Type t = v.GetType();
			if (v is Array a)
			{
				var r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Clone(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (IsList(t))
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) r.Add(Clone(e, map, depth + 1));
				return r;
			}
			// A struct declared by game code is copied here as one value, so any array, list,
			// class or Object reference inside it stays shared with the original and is not
			// remapped. Unity copies and remaps those too.
			if (t.IsValueType || (t.Namespace ?? "").StartsWith("System")) return v;
			var copy = New(t);
			CopyFields(v, copy, map, depth);
			return copy;
		}
	}
}
