// Stand-in for Unity's player loop (Unity engine): lifecycle messages in Unity's order, frames, coroutines,
// end-of-frame destroys and scene loads, trigger overlaps, pointer events, and the loop's task scheduler.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// Single-threaded scheduler: queued tasks (continuations) and posted actions run at the start of the next frame.
	internal sealed class LoopScheduler : TaskScheduler
	{
		internal readonly ConcurrentQueue<object> queue = new ConcurrentQueue<object>();
		protected override void QueueTask(Task task) => queue.Enqueue(task);
		protected override bool TryExecuteTaskInline(Task task, bool queued) => Engine.loopThread == Thread.CurrentThread && TryExecuteTask(task);
		protected override IEnumerable<Task> GetScheduledTasks() => null;
		internal void Drain()
		{
			for (int n = queue.Count; n > 0 && queue.TryDequeue(out object item); n--)
			{
				if (item is Task t) TryExecuteTask(t);
				else try { ((Action)item)(); } catch (Exception e) { Debug.LogException(e); }
			}
		}
	}

	internal static class Engine
	{
		internal const float Step = 1f / 60f;
		internal static readonly List<Transform> roots = new List<Transform>();
		internal static readonly List<Component> live = new List<Component>();
		internal static int prefabBuilding, frame;
		internal static double time;
		internal static Thread loopThread;
		internal static LoopScheduler scheduler = new LoopScheduler();
		internal static bool hasQuit, quitRequested;
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		internal static string activeScene = "";
		static readonly List<List<Component>> builds = new List<List<Component>>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Component> pendingStart = new List<Component>();
		static HashSet<(Collider, Collider)> overlaps = new HashSet<(Collider, Collider)>();
		static readonly List<(bool down, Vector2 pos)> pointerEvents = new List<(bool, Vector2)>();
		static GameObject pressed;

		internal static bool Building => builds.Count > 0;
		internal static int IndexOf<T>(List<T> l, T x) where T : class => l.FindIndex(e => ReferenceEquals(e, x));
		internal static void Remove<T>(List<T> l, T x) where T : class { int i = IndexOf(l, x); if (i >= 0) l.RemoveAt(i); }

		// ---- messages, looked up by name per type
		const int AWAKE = 0, ONENABLE = 1, START = 2, FIXEDUPDATE = 3, UPDATE = 4, LATEUPDATE = 5, ONDISABLE = 6, ONDESTROY = 7, TRIGGER = 8, PAUSE = 9, QUIT = 10;
		/// <summary>
		/// Only these eleven messages are ever sent here. Unity messages not listed, such as
		/// OnTriggerExit, OnTriggerStay or OnApplicationFocus, never reach a script.
		/// </summary>
		static readonly string[] names = { "Awake", "OnEnable", "Start", "FixedUpdate", "Update", "LateUpdate", "OnDisable", "OnDestroy", "OnTriggerEnter", "OnApplicationPause", "OnApplicationQuit" };
		static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();

		static MethodInfo[] Messages(Type type)
		{
			if (messages.TryGetValue(type, out var m)) return m;
			m = new MethodInfo[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				Type[] ps = i == TRIGGER ? new[] { typeof(Collider) } : i == PAUSE ? new[] { typeof(bool) } : Type.EmptyTypes;
				for (Type t = type; m[i] == null && typeof(MonoBehaviour).IsAssignableFrom(t) && t != typeof(MonoBehaviour); t = t.BaseType)
					m[i] = t.GetMethod(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, ps, null);
			}
			return messages[type] = m;
		}

		static object Send(Component c, int msg, object arg = null)
		{
			var mi = Messages(c.GetType())[msg];
			if (mi == null) return null;
			try { return mi.Invoke(c, msg == TRIGGER || msg == PAUSE ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return null;
		}

		// ---- lifecycle
		internal static void ComponentAdded(Component c)
		{
			if (c.gameObject.isPrefab) return;
			live.Add(c);
			if (Building) builds[builds.Count - 1].Add(c);
			else Activate(c);
		}

		// Runs build with awakening deferred; afterwards every component it created awakes in creation order.
		internal static void RunBuild(Action build)
		{
			var list = new List<Component>();
			builds.Add(list);
			try { build(); }
			finally { builds.RemoveAt(builds.Count - 1); }
			if (Building) builds[builds.Count - 1].AddRange(list);
			else foreach (var c in list) Activate(c);
		}

		static void Activate(Component c)
		{
			if (c.destroyed || c.gameObject.isPrefab || !c.gameObject.activeInHierarchy) return;
			if (!c.awoken) { c.awoken = true; Send(c, AWAKE); }
			Enable(c);
		}

		static void Enable(Component c)
		{
			if (c.destroyed || c.enabledCalled || !c.awoken || !c.IsEnabled || !c.gameObject.activeInHierarchy) return;
			c.enabledCalled = true;
			c.EngineEnable();
			Send(c, ONENABLE);
			if (!c.started && c is MonoBehaviour) pendingStart.Add(c);
		}

		static void Disable(Component c)
		{
			if (!c.enabledCalled) return;
			c.enabledCalled = false;
			c.EngineDisable();
			Send(c, ONDISABLE);
		}

		internal static void EnabledChanged(Behaviour b) { if (b.IsEnabled) Enable(b); else Disable(b); }

		internal static void ActiveChanged(GameObject g, bool was)
		{
			bool now = g.activeInHierarchy;
			if (was == now || g.isPrefab) return;
			if (!now) DeactivateTree(g);
			else if (!Building) ActivateTree(g);
		}

		static void ActivateTree(GameObject g)
		{
			foreach (var c in g.components.ToArray()) if (!(c is Transform)) Activate(c);
			foreach (var ch in g.transform.children.ToArray()) if (ch.gameObject.activeInHierarchy) ActivateTree(ch.gameObject);
		}

		static void DeactivateTree(GameObject g)
		{
			foreach (var c in g.components.ToArray()) { Disable(c); if (c is MonoBehaviour mb) StopCoroutine(mb, null, null); }
			foreach (var ch in g.transform.children.ToArray()) if (ch.gameObject.activeSelf) DeactivateTree(ch.gameObject);
		}

		static void RunStarts()
		{
			while (pendingStart.Count > 0)
			{
				var list = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (var c in list)
				{
					if (c.started || c.destroyed || !c.enabledCalled) continue;
					c.started = true;
					if (Send(c, START) is IEnumerator e) StartCoroutine((MonoBehaviour)c, e);
				}
			}
		}

		static void Phase(int msg)
		{
			RunStarts();
			for (int i = 0, n = live.Count; i < n; i++)
			{
				var c = live[i];
				if (c is MonoBehaviour && c.started && c.enabledCalled && !c.destroyed) Send(c, msg);
			}
		}

		static IEnumerable<MonoBehaviour> AwakeBehaviours()
		{
			foreach (var c in live.ToArray())
				if (c is MonoBehaviour mb && c.awoken && !c.destroyed && c.gameObject.activeInHierarchy) yield return mb;
		}

		// ---- destroy
		internal static void QueueDestroy(Object o) { if (IndexOf(destroyQueue, o) < 0) destroyQueue.Add(o); }

		static void ProcessDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				var list = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (var o in list) DestroyNow(o);
			}
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				if (g.activeInHierarchy) DeactivateTree(g);
				Kill(g);
				var p = g.transform.parentT;
				Remove(p != null ? p.children : roots, g.transform);
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted.");
			else if (o is Component c)
			{
				Disable(c);
				if (c is MonoBehaviour mb) StopCoroutine(mb, null, null);
				if (c.awoken) Send(c, ONDESTROY);
				c.destroyed = true;
				Remove(c.gameObject.components, c);
			}
			else o.destroyed = true;
		}

		static void Kill(GameObject g)
		{
			foreach (var c in g.components.ToArray())
			{
				if (c.destroyed) continue;
				if (c is MonoBehaviour mb) StopCoroutine(mb, null, null);
				if (c.awoken) Send(c, ONDESTROY);
				c.destroyed = true;
			}
			g.destroyed = true;
			foreach (var ch in g.transform.children.ToArray()) Kill(ch.gameObject);
		}

		// ---- coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			StepCoroutine(co);
			return co;
		}

		static void StepCoroutine(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (co.done) return;
			if (!more)
			{
				co.done = true;
				var p = co.parent;
				co.parent = null;
				if (p != null && !p.done) StepCoroutine(p);
				return;
			}
			co.frame = frame;
			co.kind = 0;
			switch (co.routine.Current)
			{
				case WaitForSeconds w: co.kind = 1; co.until = time + w.seconds; break;
				case WaitForEndOfFrame _: co.kind = 2; break;
				case Coroutine c: if (!c.done) { co.kind = 3; c.parent = co; } break;
				case IEnumerator e:
					var child = StartCoroutine(co.owner, e);
					if (child != null && !child.done) { co.kind = 3; child.parent = co; }
					break;
				case WWW w: co.kind = 4; co.ready = () => w.isDone; break;
				case AsyncOperation op: co.kind = 4; co.ready = () => op.isDone; break;
			}
		}

		internal static void StopCoroutine(MonoBehaviour owner, Coroutine c, IEnumerator e)
		{
			bool all = c == null && e == null;
			foreach (var co in coroutines)
				if (!co.done && ReferenceEquals(co.owner, owner) && (all || ReferenceEquals(co, c) || ReferenceEquals(co.routine, e))) co.done = true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			for (int i = 0, n = coroutines.Count; i < n; i++)
			{
				var co = coroutines[i];
				if (co.done) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				bool go = endOfFrame ? co.kind == 2
					: co.frame < frame && (co.kind == 0 || co.kind == 1 && time >= co.until - 1e-6 || co.kind == 4 && co.ready());
				if (go) StepCoroutine(co);
			}
		}

		// ---- scenes and prefabs
		internal static GameObject LoadPrefab(string path)
		{
			if (prefabs.TryGetValue(path, out var g)) return g;
			if (!prefabBuilders.TryGetValue(path, out var build)) return null;
			prefabBuilding++;
			try { g = build(); }
			finally { prefabBuilding--; }
			return prefabs[path] = g;
		}

		static void ProcessLoads()
		{
			for (int n = loads.Count; n > 0 && loads.Count > 0 && loads[0].allowSceneActivation; n--)
			{
				var op = loads[0];
				loads.RemoveAt(0);
				if (!scenes.TryGetValue(op.sceneName, out var build))
				{
					Debug.LogError("Scene '" + op.sceneName + "' couldn't be loaded because it has not been added to the build settings.");
					continue;
				}
				foreach (var r in roots.ToArray()) if (!r.gameObject.dontDestroy) DestroyNow(r.gameObject);
				ProcessDestroys();
				activeScene = op.sceneName;
				RunBuild(build);
				ProcessDestroys();
				op.isDone = true;
				SceneManager.RaiseLoaded();
			}
		}

		internal static IEnumerable<GameObject> RootObjects()
		{
			foreach (var r in roots.ToArray()) if (!r.gameObject.dontDestroy) yield return r.gameObject;
			foreach (var r in roots.ToArray()) if (r.gameObject.dontDestroy) yield return r.gameObject;
		}

		static void Walk(GameObject g, bool activeOnly, List<GameObject> into)
		{
			if (activeOnly && !g.activeSelf) return;
			into.Add(g);
			foreach (var c in g.transform.children) Walk(c.gameObject, activeOnly, into);
		}

		static List<GameObject> Hierarchy(bool activeOnly)
		{
			var all = new List<GameObject>();
			foreach (var g in RootObjects()) Walk(g, activeOnly, all);
			return all;
		}

		internal static IEnumerable<Object> LiveObjectsOf(Type type)
		{
			foreach (var g in Hierarchy(true))
			{
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (var c in g.components) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// ---- triggers: axis-aligned world boxes; OnTriggerEnter to both sides when an overlap begins
		static void Triggers()
		{
			// Any two colliders on different objects get OnTriggerEnter here as soon as their
			// boxes touch. Unity also needs a Rigidbody on one side and a trigger collider, and it
			// sends OnTriggerStay and OnTriggerExit, which this never does.
			var cols = new List<Collider>();
			foreach (var c in live) if (c is Collider col && !col.destroyed && col.gameObject.activeInHierarchy) cols.Add(col);
			var boxes = new (Vector3 min, Vector3 max)[cols.Count];
			for (int i = 0; i < cols.Count; i++) boxes[i] = cols[i].WorldBox();
			var now = new HashSet<(Collider, Collider)>();
			var enter = new List<(Collider, Collider)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					if (ReferenceEquals(cols[i].gameObject, cols[j].gameObject)) continue;
					var (a, b) = (boxes[i], boxes[j]);
					if (a.min.x > b.max.x || b.min.x > a.max.x || a.min.y > b.max.y || b.min.y > a.max.y || a.min.z > b.max.z || b.min.z > a.max.z) continue;
					var key = (cols[i], cols[j]);
					now.Add(key);
					if (!overlaps.Contains(key)) enter.Add(key);
				}
			overlaps = now;
			foreach (var (a, b) in enter) { SendTrigger(a.gameObject, b); SendTrigger(b.gameObject, a); }
		}

		static void SendTrigger(GameObject g, Collider other)
		{
			foreach (var c in g.components.ToArray())
				if (c is MonoBehaviour && c.awoken && !c.destroyed && g.activeInHierarchy) Send(c, TRIGGER, other);
		}

		// ---- pointer: topmost (last in hierarchy order) active object with a pointer handler whose rect holds the point
		internal static void QueuePointer(bool down, Vector2 pos) => pointerEvents.Add((down, pos));

		static void DispatchPointer()
		{
			var events = pointerEvents.ToArray();
			pointerEvents.Clear();
			foreach (var (down, pos) in events)
			{
				var data = new PointerEventData();
				if (down)
				{
					pressed = null;
					foreach (var g in Hierarchy(true))
						if (Handlers<IPointerDownHandler>(g).Count > 0 && Covers(g, pos)) pressed = g;
					if (pressed == null) continue;
					foreach (var h in Handlers<IPointerDownHandler>(pressed)) Guard(() => h.OnPointerDown(data));
				}
				else if (pressed != null)
				{
					var g = pressed;
					pressed = null;
					foreach (var h in Handlers<IPointerUpHandler>(g)) Guard(() => h.OnPointerUp(data));
					// The click goes to the pressed object on any release, wherever the pointer
					// is. Unity sends OnPointerClick only when the release lands on the same
					// object that took the press.
					foreach (var h in Handlers<IPointerClickHandler>(g)) Guard(() => h.OnPointerClick(data));
				}
			}
		}

		static List<T> Handlers<T>(GameObject g) where T : class
		{
			var l = new List<T>();
			if (g.destroyed || !g.activeInHierarchy) return l;
			foreach (var c in g.components) if (c is T h && !c.destroyed && c.IsEnabled) l.Add(h);
			return l;
		}

		static bool Covers(GameObject g, Vector2 p)
		{
			// An object without a RectTransform, or with a near-zero size, counts here as lying
			// under every point. Unity only reaches a handler through a raycaster hit.
			if (!(g.transform is RectTransform rt) || rt.sizeDelta.magnitude < 1e-5f) return true;
			Vector3 c = rt.position, s = rt.lossyScale;
			float hw = Math.Abs(rt.sizeDelta.x * s.x) / 2, hh = Math.Abs(rt.sizeDelta.y * s.y) / 2;
			return p.x >= c.x - hw && p.x <= c.x + hw && p.y >= c.y - hh && p.y <= c.y + hh;
		}

		static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

		// ---- the loop
		internal static void OnLoop(Action body)
		{
			var prev = loopThread;
			loopThread = Thread.CurrentThread;
			var t = new Task(body);
			try { t.RunSynchronously(scheduler); }
			finally { loopThread = prev; }
			if (t.IsFaulted) ExceptionDispatchInfo.Capture(t.Exception.InnerException).Throw();
		}

		internal static void Frame() => OnLoop(FrameBody);

		// Background work (WWW fetches) that the next frame waits for, so its result lands there whatever the machine's speed.
		static readonly List<Task> background = new List<Task>();
		internal static void Track(Task t) { lock (background) background.Add(t); }
		static void WaitBackground()
		{
			Task[] tasks;
			lock (background) { tasks = background.ToArray(); background.Clear(); }
			try { Task.WaitAll(tasks, TimeSpan.FromSeconds(60)); } catch (AggregateException) { }
		}

		static void FrameBody()
		{
			frame++;
			// Time here grows by exactly Step on each frame, whatever the real frame length, while
			// Unity's Time.time follows the real frame duration.
			time += Step;
			WaitBackground();
			scheduler.Drain();
			foreach (var c in live.ToArray()) if (c is AudioSource a && a.enabledCalled && !a.destroyed) a.Advance(Step);
			// FixedUpdate runs exactly once per frame here, just before Update. Unity runs it zero
			// or more times per frame on its own fixed timestep.
			Phase(FIXEDUPDATE);
			Triggers();
			DispatchPointer();
			Phase(UPDATE);
			RunCoroutines(false);
			Phase(LATEUPDATE);
			RunCoroutines(true);
			ProcessDestroys();
			ProcessLoads();
			live.RemoveAll(c => c.destroyed);
			coroutines.RemoveAll(c => c.done);
			if (quitRequested) QuitNow();
		}

		internal static void Pause(bool paused) => OnLoop(() => { foreach (var mb in AwakeBehaviours()) Send(mb, PAUSE, paused); });

		internal static void Quit() => OnLoop(QuitNow);

		static void QuitNow()
		{
			quitRequested = false;
			if (hasQuit) return;
			foreach (var mb in AwakeBehaviours()) Send(mb, QUIT);
			PlayerPrefs.Save();
			hasQuit = true;
		}

		internal static void Reset()
		{
			foreach (var r in roots) Mark(r.gameObject);
			foreach (var p in prefabs.Values) if ((object)p != null) Mark(p);
			roots.Clear(); live.Clear(); prefabs.Clear(); prefabBuilders.Clear(); scenes.Clear(); loads.Clear();
			builds.Clear(); destroyQueue.Clear(); coroutines.Clear(); pendingStart.Clear(); overlaps.Clear(); pointerEvents.Clear();
			pressed = null; prefabBuilding = 0; frame = 0; time = 0; activeScene = "";
			hasQuit = quitRequested = false;
			scheduler = new LoopScheduler();
			lock (background) background.Clear();
		}

		static void Mark(GameObject g)
		{
			g.destroyed = true;
			foreach (var c in g.components) c.destroyed = true;
			foreach (var ch in g.transform.children) Mark(ch.gameObject);
		}
	}
}
