// Stand-in for the Unity engine (the engine is not rebuilt): objects, components, Instantiate and Destroy, and the
// player loop (Awake, Start, Update, coroutines) that the host runs a frame at a time with Engine.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }
		public override string ToString() => name;

		// As in Unity, a destroyed object equals null.
		public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
		public static bool operator !=(Object a, Object b) => !(a == b);

		/// <summary>
		/// Results come in creation order here; Unity promises no order.
		/// </summary>
		public static T[] FindObjectsOfType<T>(bool includeInactive = false) => GameObject.all.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();

		public static void Destroy(Object obj) => Engine.destroyed.Add(obj);

		// Clones the object's GameObject with its children and components; fields that point inside the original
		// point at the clone, serializable fields are copied, and the clones are awoken.
		public static T Instantiate<T>(T original) where T : Object
		{
			var map = new Dictionary<Object, Object>();
			GameObject src = original as GameObject ?? (original as Component).gameObject;
			GameObject copy = Clone(src, null, map);
			copy.name = src.name + "(Clone)";
			foreach (Object o in map.Values)
				if (o is MonoBehaviour) CopyFields(o, typeof(MonoBehaviour), map);
			copy.Awaken();
			return (T)map[original];
		}

		static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, src.components.Select(c => c.CloneFor(map))) { layer = src.layer, activeSelf = src.activeSelf };
			map[src] = go;
			go.transform.SetParent(parent, false);
			foreach (Transform child in src.transform.children) Clone(child.gameObject, go.transform, map);
			return go;
		}

		static object Copy(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
			if (v == null || v is string || v is Delegate || v.GetType().IsValueType || (v.GetType().Attributes & TypeAttributes.Serializable) == 0) return v;
			if (v is Array a)
			{
				var b = (Array)a.Clone();
				for (int i = 0; i < b.Length; ++i) b.SetValue(Copy(b.GetValue(i), map), i);
				return b;
			}
			object c = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
			CopyFields(c, null, map);
			return c;
		}

		static void CopyFields(object o, Type stop, Dictionary<Object, Object> map)
		{
			for (Type t = o.GetType(); t != stop && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(o, Copy(f.GetValue(o), map));
		}
	}

	public enum PrimitiveType { Cube }

	public sealed class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		public Transform transform { get; private set; }
		public bool activeSelf { get; internal set; } = true;
		public int layer;

		// The components are made in order, a RectTransform in place of the Transform when one is asked for.
		public GameObject(string name, params Type[] types)
			: this(name, types.Where(t => t != typeof(RectTransform)).Prepend(types.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform))
				.Select(t => (Component)Activator.CreateInstance(t)))
		{
			Awaken();
		}

		internal GameObject(string name, IEnumerable<Component> components)
		{
			this.name = name;
			all.Add(this);
			foreach (Component c in components)
			{
				transform ??= (Transform)c;
				c.gameObject = this;
				this.components.Add(c);
			}
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add(c);
			if (c is MonoBehaviour m && activeInHierarchy) m.Awaken();
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		public void SetActive(bool value)
		{
			activeSelf = value;
			Awaken();
		}

		internal void Awaken()
		{
			if (!activeInHierarchy) return;
			foreach (MonoBehaviour m in GetComponents<MonoBehaviour>()) m.Awaken();
			foreach (Transform child in transform.children.ToArray()) child.gameObject.Awaken();
		}

		/// <summary>
		/// Only a plain name is matched here; Unity also accepts a path with slashes.
		/// </summary>
		public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

		/// <summary>
		/// This cube has 8 shared corners and 12 triangles, while Unity's cube mesh has 24
		/// vertices, so an OBJ export differs in vertex count.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var mesh = new Mesh
			{
				vertices = Enumerable.Range(0, 8).Select(i => new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2) - 0.5f)).ToArray(),
				triangles = new[] { 0, 2, 3, 0, 3, 1, 4, 5, 7, 4, 7, 6, 0, 1, 5, 0, 5, 4, 2, 6, 7, 2, 7, 3, 0, 4, 6, 0, 6, 2, 1, 3, 7, 1, 7, 5 },
			};
			var go = new GameObject(type.ToString(), typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
			go.GetComponent<MeshFilter>().mesh = mesh;
			return go;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();

		internal Component CloneFor(Dictionary<Object, Object> map)
		{
			var c = (Component)MemberwiseClone();
			map[this] = c;
			c.OnCloned();
			return c;
		}
		internal virtual void OnCloned() { }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
		public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		List<Coroutine> routines = new List<Coroutine>();

		internal override void OnCloned()
		{
			awoken = started = false;
			routines = new List<Coroutine>();
		}

		internal void Awaken()
		{
			if (awoken) return;
			awoken = true;
			Call("Awake");
		}

		// Calls a message such as Start or Update; an exception is printed, as Unity's console would.
		internal void Call(string message)
		{
			// A Start that returns IEnumerator is not run as a coroutine here, as Unity would run
			// it.
			try { GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		// Runs to the first yield at once, as in Unity.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine(routine);
			routines.Add(c);
			c.Step();
			return c;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in routines) c.done = true;
			routines.Clear();
		}

		internal void RunCoroutines(bool endOfFrame)
		{
			if (!gameObject.activeInHierarchy) StopAllCoroutines();
			foreach (Coroutine c in routines.ToArray())
				if (c.endOfFrame == endOfFrame) c.Step();
			routines.RemoveAll(c => c.done);
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame { }

	public sealed class Coroutine
	{
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done, endOfFrame;
		float until;
		Coroutine waitFor;

		internal Coroutine(IEnumerator routine) { stack.Push(routine); }

		// null, a number or anything else waits a frame; WaitForSeconds and a nested Coroutine wait for their end;
		// a nested IEnumerator runs at once.
		internal void Step()
		{
			if (done || Time.time < until || waitFor != null && !waitFor.done) return;
			try
			{
				while (stack.Count > 0)
				{
					if (!stack.Peek().MoveNext()) { stack.Pop(); continue; }
					object y = stack.Peek().Current;
					endOfFrame = y is WaitForEndOfFrame;
					waitFor = y as Coroutine;
					if (y is WaitForSeconds w) until = Time.time + w.seconds;
					if (y is IEnumerator e) stack.Push(e); else return;
				}
			}
			catch (Exception e) { Debug.LogException(e); }
			done = true;
		}
	}

	public static class Engine
	{
		internal static List<Object> destroyed = new List<Object>();

		// Runs one frame: Start before a behaviour's first Update, Update, coroutines, tweens, end-of-frame
		// coroutines, then the frame's destroys.
		public static void Frame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			MonoBehaviour[] behaviours = GameObject.all.SelectMany(g => g.GetComponents<MonoBehaviour>()).ToArray();
			foreach (MonoBehaviour b in behaviours)
				if (b.isActiveAndEnabled && !b.started) { b.started = true; b.Call("Start"); }
			foreach (MonoBehaviour b in behaviours)
				if (b.isActiveAndEnabled) b.Call("Update");
			foreach (MonoBehaviour b in behaviours) b.RunCoroutines(false);
			DG.Tweening.DOTween.Step(deltaTime);
			foreach (MonoBehaviour b in behaviours) b.RunCoroutines(true);
			OVRInput.EndFrame();
			foreach (Object o in destroyed.ToArray()) Remove(o);
			destroyed.Clear();
		}

		static void Remove(Object o)
		{
			o.destroyed = true;
			if (o is Component c) { c.gameObject.components.Remove(c); return; }
			if (o is not GameObject g) return;
			g.transform.parent?.children.Remove(g.transform);
			GameObject.all.Remove(g);
			foreach (Component k in g.components) k.destroyed = true;
			foreach (Transform child in g.transform.children.ToArray()) Remove(child.gameObject);
		}

		// A fresh scene: no objects, time 0, the screen's default size, no tweens and no input.
		public static void Reset()
		{
			GameObject.all.Clear();
			destroyed.Clear();
			Time.time = 0;
			(Screen.width, Screen.height) = (1920, 1080);
			DG.Tweening.DOTween.Clear();
			Input.scrollWheel = 0;
			Input.touches = new Touch[0];
			OVRInput.trigger = 0;
			OVRInput.EndFrame();
		}
	}

	public static class Time
	{
		public static float deltaTime, time;
	}

	public static class Application
	{
		public static string dataPath;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogException(Exception e) => Console.WriteLine(e);
	}

	/// <summary>
	/// The attribute is ignored here; Unity adds the required component when a component carrying
	/// it is added.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
}
