// Plain stand-in for the Unity engine's player loop (scenes, messages, coroutines, Instantiate, triggers); host side, not a Unity API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
	public static class Engine
	{
		public static float frameTime = 1f / 30f, realTimeFactor = 1f;
		public static readonly List<Exception> exceptions = new();	// every exception a game message threw
		internal static readonly List<GameObject> objects = new();
		internal static readonly List<Object> pendingDestroy = new();
		internal static readonly List<Coroutine> coroutines = new();
		internal static int prefabDepth, building;
		internal static long frame;
		internal static double time;
		internal static string pendingLevel;
		static readonly Dictionary<string, Action> scenes = new();
		static HashSet<long> touching = new();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new();
		static readonly object Skip = new();

		public static void RegisterScene(string name, Action build) => scenes[name] = build;

		// Destroys all but DontDestroyOnLoad objects, runs the scene's build, then Awake on the new active objects.
		public static void LoadScene(string name)
		{
			if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("Scene '" + name + "' is not registered");
			DestroyPending();
			foreach (var g in objects.ToArray()) if (g.transform.parent is null && !g.keep) Kill(g);
			objects.RemoveAll(g => g.destroyed);
			coroutines.RemoveAll(c => c.owner.destroyed);
			Application.loadedLevelName = name;
			building++;
			try { build(); } finally { building--; }
			foreach (var g in objects.ToArray()) if (g.transform.parent is null) Wake(g);
			DestroyPending();
		}

		// A prefab's tree is kept out of the scene. GameObjects made inside build start in prefab space too.
		public static GameObject CreatePrefab(string name, Action<GameObject> build = null)
		{
			prefabDepth++;
			try { var g = new GameObject(name) { keep = building == 0 }; build?.Invoke(g); return g; }
			finally { prefabDepth--; }
		}

		public static void Step()
		{
			frame++;
			Time.deltaTime = frameTime * Time.timeScale;
			time += Time.deltaTime;
			Input.BeginFrame();
			for (int pass = 0; pass < 10; pass++)
			{
				var todo = Behaviours(true).Where(b => !b.started).ToList();
				if (todo.Count == 0) break;
				foreach (var b in todo)
					if (Runs(b) && !b.started)
					{
						if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
						b.started = true;
						Send(b, "Start");
					}
			}
			foreach (var b in Behaviours(true)) if (b.started && Runs(b)) Send(b, "Update");
			foreach (var c in coroutines.ToArray())
				if (!c.done && frame > c.frame && time >= c.until - 1e-6 && (c.www == null || c.www.isDone) && (c.after == null || c.after.done)) Advance(c);
			coroutines.RemoveAll(c => c.done);
			foreach (var b in Behaviours(true)) if (b.started && Runs(b)) Send(b, "LateUpdate");
			Triggers();
			DestroyPending();
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				if (scenes.ContainsKey(level)) LoadScene(level); else Debug.LogError("Level '" + level + "' couldn't be loaded");
			}
			Input.EndFrame();
			if (realTimeFactor > 0) Thread.Sleep(TimeSpan.FromSeconds(frameTime * realTimeFactor));
		}

		// Steps frames until that much scaled game time has passed (plain frame time while timeScale is 0).
		public static void Run(float seconds)
		{
			for (double t = 0; t < seconds - 1e-5;) { Step(); t += Time.deltaTime > 0 ? Time.deltaTime : frameTime; }
		}

		public static void ApplicationPause(bool paused)
		{
			foreach (var b in Behaviours(false)) if (!b.destroyed) Send(b, "OnApplicationPause", paused);
		}

		public static void Reset()
		{
			foreach (var g in objects) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
			objects.Clear(); pendingDestroy.Clear(); coroutines.Clear(); touching.Clear(); exceptions.Clear();
			pendingLevel = null; prefabDepth = building = 0; frame = 0; time = 0;
			Input.Clear();
			Time.timeScale = 1f; Time.deltaTime = 0f;
			Application.loadedLevelName = ""; Application.openedURLs.Clear(); Application.quitCalled = false;
			Handheld.movies.Clear();
			AndroidMessage.Open.Clear(); GoogleAnalyticsV4.log.Clear(); AppsFlyer.log.Clear(); GoogleAnalyticsV4.instance = null;
		}

		static List<MonoBehaviour> Behaviours(bool enabledOnly)
		{
			var l = new List<MonoBehaviour>();
			foreach (var g in objects)
				if (g.inScene && g.activeInHierarchy)
					foreach (var c in g.components) if (c is MonoBehaviour b && (b.enabled || !enabledOnly)) l.Add(b);
			return l;
		}
		static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

		internal static List<Collider> Colliders()
		{
			var l = new List<Collider>();
			foreach (var g in objects)
				if (g.inScene && g.activeInHierarchy)
					foreach (var c in g.components) if (c is Collider x && x.enabled) l.Add(x);
			return l;
		}

		// Unity messages: found by name (public or private, base classes too); exceptions are printed and the frame goes on.
		internal static bool Send(Component target, string name, params object[] args)
		{
			var m = Method(target.GetType(), name, args.Length);
			if (m == null) return false;
			try
			{
				if (m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator e && target is MonoBehaviour b)
					StartCoroutine(b, name, e);
			}
			catch (Exception e) { Debug.LogException(e); }
			return true;
		}
		static MethodInfo Method(Type type, string name, int argc)
		{
			if (methods.TryGetValue((type, name, argc), out var m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc);
			return methods[(type, name, argc)] = m;
		}

		// Awake once, on the active behaviours of an in-scene tree (deferred while a scene is being built).
		internal static void Wake(GameObject go) { if (building == 0 && go.inScene) WakeTree(go.transform); }
		static void WakeTree(Transform t)
		{
			if (!t.gameObject.activeInHierarchy) return;
			foreach (var b in t.gameObject.components.OfType<MonoBehaviour>().ToArray())
				if (!b.awoken && !b.destroyed) { b.awoken = true; Send(b, "Awake"); }
			foreach (var c in t.children.ToArray()) WakeTree(c);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour b, string name, IEnumerator routine)
		{
			if (!b.gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!"); return null; }
			if (routine == null)
			{
				var m = Method(b.GetType(), name, 0);
				if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) { Debug.LogError("Coroutine '" + name + "' couldn't be started!"); return null; }
				routine = (IEnumerator)m.Invoke(b, null);
			}
			var c = new Coroutine { owner = b, name = name, routine = routine };
			coroutines.Add(c);
			Advance(c);
			return c;
		}
		internal static void StopCoroutine(MonoBehaviour b, string name) { foreach (var c in coroutines) if (ReferenceEquals(c.owner, b) && c.name == name) c.done = true; }
		internal static void StopInactive() { foreach (var c in coroutines) if (!c.owner.gameObject.activeInHierarchy) c.done = true; }
		static void Advance(Coroutine c)
		{
			if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
			c.frame = frame; c.until = 0; c.www = null; c.after = null;
			try { if (!c.routine.MoveNext()) { c.done = true; return; } }
			catch (Exception e) { Debug.LogException(e); c.done = true; return; }
			switch (c.routine.Current)
			{
				case WaitForSeconds w: c.until = time + w.seconds; break;
				case WWW w: c.www = w; break;
				case Coroutine w: c.after = w; break;
			}
		}

		// Each new overlap of two enabled colliders, at least one a trigger, sends OnTriggerEnter to both objects.
		static void Triggers()
		{
			// Unlike Unity, no Rigidbody is needed, only the x and y extents of the bounds are
			// compared (z is ignored), and neither OnTriggerStay nor OnTriggerExit is ever sent.
			var cols = Colliders();
			var boxes = cols.Select(c => c.bounds).ToArray();
			var now = new HashSet<long>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					if (!(a.isTrigger || b.isTrigger) || ReferenceEquals(a.gameObject, b.gameObject) || !Overlap(boxes[i], boxes[j])) continue;
					long key = ((long)Math.Min(a.id, b.id) << 32) | (uint)Math.Max(a.id, b.id);
					now.Add(key);
					if (touching.Contains(key)) continue;
					if (Live(a) && Live(b)) Notify(a.gameObject, b);
					if (Live(a) && Live(b)) Notify(b.gameObject, a);
				}
			touching = now;
		}
		static bool Overlap(Bounds p, Bounds q) => p.min.x < q.max.x && q.min.x < p.max.x && p.min.y < q.max.y && q.min.y < p.max.y;
		static bool Live(Collider c) => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy;
		static void Notify(GameObject go, Collider other) { foreach (var b in go.components.OfType<MonoBehaviour>().ToArray()) Send(b, "OnTriggerEnter", other); }

		internal static void DestroyPending()
		{
			if (pendingDestroy.Count == 0) return;
			var list = pendingDestroy.ToArray();
			pendingDestroy.Clear();
			foreach (var o in list)
				if (o is GameObject g) Kill(g);
				else if (o is Component c && c is not Transform) { c.gameObject.components.Remove(c); c.destroyed = true; }
			objects.RemoveAll(g => g.destroyed);
			foreach (var c in coroutines) if (c.owner.destroyed) c.done = true;
		}
		static void Kill(GameObject g) { g.transform.parent = null; Mark(g.transform); }
		static void Mark(Transform t)
		{
			t.gameObject.destroyed = true;
			foreach (var c in t.gameObject.components) c.destroyed = true;
			foreach (var ch in t.children) Mark(ch);
		}

		// Instantiate: copies the GameObject tree; serialized fields are copied, references into the tree point at the copies.
		internal static Object Clone(Object original)
		{
			var go = original as GameObject ?? (original as Component)?.gameObject;
			if (go is null) throw new NotSupportedException("Instantiate copies GameObjects and components only");
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var root = CopyTree(go.transform, null, map);
			root.localPosition = go.transform.position;
			root.gameObject.name += "(Clone)";
			foreach (var p in map) if (p.Key is Component && p.Key is not Transform) CopyFields(p.Key, p.Value, map);
			Wake(root.gameObject);
			return map[original];
		}
		static Transform CopyTree(Transform s, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(s.gameObject.name) { tag = s.gameObject.tag, active = s.gameObject.active };
			var t = g.transform;
			t.localPosition = s.localPosition; t.localScale = s.localScale; t.parent = parent;
			map[s.gameObject] = g; map[s] = t;
			foreach (var c in s.gameObject.components) if (c is not Transform) map[c] = g.Attach(c.GetType());
			foreach (var ch in s.children) CopyTree(ch, t, map);
			return t;
		}
		static void CopyFields(object s, object d, Dictionary<Object, Object> map)
		{
			for (var t = s.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly)
					{
						var v = CopyValue(f.GetValue(s), map);
						if (v != Skip) f.SetValue(d, v);
					}
		}
		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			// Any value-type field is copied whole here, while Unity copies a custom struct only
			// when it is marked Serializable.
			if (v is string || t.IsValueType) return v;
			if (v is Array a)
			{
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { var x = CopyValue(a.GetValue(i), map); if (x != Skip) n.SetValue(x, i); }
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) { var y = CopyValue(x, map); l.Add(y == Skip ? null : y); }
				return l;
			}
			// Unity does not serialize delegate fields, so a copy made there keeps its own initial
			// value instead.
			if (v is Delegate dl)	// a callback on a component of the tree is bound to its copy
				return Delegate.Combine(dl.GetInvocationList().Select(x => x.Target is Object to && map.TryGetValue(to, out var nt) ? Delegate.CreateDelegate(t, nt, x.Method) : x).ToArray());
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
			{
				var n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
					? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, n, map);
				return n;
			}
			return Skip;	// not serialized by Unity: the copy keeps its own initial value
		}
	}
}
