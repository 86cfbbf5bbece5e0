// Plain stand-in for the Unity engine's scene objects: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform (Unity cannot be had here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		static int lastId;
		internal readonly int id = Interlocked.Increment(ref lastId);
		internal bool destroyed;
		string objectName;
		public virtual string name { get => objectName; set => objectName = value; }

		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);
		public static T[] FindObjectsOfType<T>() where T : Component =>
			Engine.objects.Where(g => g.inScene && g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
		public static void Destroy(Object obj) { if (obj is not null) Engine.pendingDestroy.Add(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go is not null) go.transform.Root.gameObject.keep = true;
		}
		// Like Unity: a destroyed Object compares equal to null.
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null ? b.destroyed : b is null && a.destroyed);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => (o is null || o is Object) && this == (Object)o;
		public override int GetHashCode() => id;
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new();
		internal bool prefab, keep, active = true;
		public string tag = "Untagged";
		public Transform transform { get; }

		public GameObject(string name)
		{
			this.name = name;
			prefab = Engine.prefabDepth > 0;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
		internal bool inScene => !destroyed && !transform.Root.gameObject.prefab;

		/// <summary>
		/// Unlike Unity, no OnEnable or OnDisable is sent when the object is switched on or off.
		/// </summary>
		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			if (value) Engine.Wake(this); else Engine.StopInactive();
		}
		public T AddComponent<T>() where T : Component
		{
			foreach (RequireComponent r in typeof(T).GetCustomAttributes(typeof(RequireComponent), true))
				if (!components.Any(r.m_Type0.IsInstanceOfType)) Attach(r.m_Type0);
			var c = (T)Attach(typeof(T));
			// Awake is put off here while a scene's build runs, whereas Unity runs it inside
			// AddComponent on an active object.
			Engine.Wake(this);
			return c;
		}
		internal Component Attach(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}
		public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
		public T[] GetComponentsInChildren<T>() { var l = new List<T>(); Collect(transform, l); return l.ToArray(); }
		static void Collect<T>(Transform t, List<T> l)
		{
			if (!t.gameObject.activeInHierarchy) return;
			foreach (var c in t.gameObject.components) if (c is T x) l.Add(x);
			foreach (var ch in t.children) Collect(ch, l);
		}
		public void SendMessage(string methodName)
		{
			if (destroyed || !activeInHierarchy) return;
			bool found = false;
			foreach (var b in components.OfType<MonoBehaviour>().ToArray()) found |= Engine.Send(b, methodName);
			if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.inScene && g.activeInHierarchy);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => g.tag == tag && g.inScene && g.activeInHierarchy).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
	}

	/// <summary>
	/// A plain field here, so changing it sends no OnEnable or OnDisable, as setting Unity's
	/// property does.
	/// </summary>
	public class Behaviour : Component { public bool enabled = true; }

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		public Coroutine StartCoroutine(string methodName) => Engine.StartCoroutine(this, methodName, null);
		public void StopCoroutine(string methodName) => Engine.StopCoroutine(this, methodName);
		public static void print(object message) => Debug.Log(message);
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal string name;
		internal IEnumerator routine;
		internal long frame;
		internal double until;
		internal WWW www;
		internal Coroutine after;
		internal bool done;
	}

	// No rotation: world position = parent's position + parent's lossy scale * localPosition.
	public sealed class Transform : Component
	{
		Transform up;
		internal readonly List<Transform> children = new();
		public Vector3 localPosition, localScale = new Vector3(1f, 1f, 1f);

		public Transform parent
		{
			get => up;
			set { up?.children.Remove(this); up = value; value?.children.Add(this); }
		}
		public Vector3 lossyScale => up is null ? localScale : Vector3.Scale(up.lossyScale, localScale);
		public Vector3 position
		{
			get => up is null ? localPosition : up.position + Vector3.Scale(up.lossyScale, localPosition);
			set
			{
				if (up is null) { localPosition = value; return; }
				Vector3 s = up.lossyScale, d = value - up.position;
				localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
			}
		}
		public void Translate(float x, float y, float z) => position += new Vector3(x, y, z);
		internal Transform Root => up is null ? this : up.Root;
		internal bool IsUnder(Transform t) => ReferenceEquals(this, t) || (up is not null && up.IsUnder(t));
	}
}
