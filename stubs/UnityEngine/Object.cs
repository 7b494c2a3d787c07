// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour). Unity is not rebuilt: this keeps a tree of named objects with
// components, runs the MonoBehaviour messages found by reflection, and destroys at frame end, so
// that the game's scripts run headless. Engine.cs drives the frames.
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
		private string _name = "";

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return (o == null && destroyed) || ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		/// <summary>
		/// Gives only the short type name, as in "Player (GameObject)". Unity prints the full type
		/// name with its namespace.
		/// </summary>
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object o) { Engine.Destroy(o); }
		/// <summary>
		/// The delay t is ignored, so the object goes the same way as with Destroy(o) instead of
		/// after t seconds as in Unity.
		/// </summary>
		public static void Destroy(Object o, float t) { Engine.Destroy(o); }
		public static void DestroyObject(Object o) { Engine.Destroy(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o is Component ? ((Component)o).gameObject : o as GameObject;
			if (go != null) go.transform.root.gameObject.keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type t)
		{
			foreach (GameObject go in Engine.Objects)
				if (go.activeInHierarchy)
				{
					if (t.IsInstanceOfType(go)) return go;
					foreach (Component c in go.components)
						if (t.IsInstanceOfType(c)) return c;
				}
			return null;
		}

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, position, rotation); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelf_ = true;
		internal bool keepOnLoad;
		private Transform _transform;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool withTransform)
		{
			this.name = name;
			Engine.Register(this);
			if (withTransform) Attach(new Transform());
		}

		internal void Attach(Component c)
		{
			c.go = this;
			if (c is Transform) _transform = (Transform)c;
			components.Add(c);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return _transform; } }
		public Renderer renderer { get { return transform.renderer; } }
		public bool activeSelf { get { return activeSelf_; } }
		public bool activeInHierarchy
		{
			get { return activeSelf_ && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelf_ == value) return;
			bool before = activeInHierarchy;
			activeSelf_ = value;
			if (before != activeInHierarchy) Engine.ActivationChanged(this, !before);
		}

		public Component AddComponent(Type t)
		{
			Component c = (Component)Activator.CreateInstance(t, true);
			Attach(c);
			Engine.Added(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type t) { return components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => !c.destroyed && TypeNames(c.GetType()).Contains(type));
		}
		static IEnumerable<string> TypeNames(Type t) { for (; t != null; t = t.BaseType) yield return t.Name; }

		public Component[] GetComponents(Type t) { return components.Where(c => t.IsInstanceOfType(c) && !c.destroyed).ToArray(); }
		public Component GetComponentInChildren(Type t) { return GetComponentsInChildren(t).FirstOrDefault(); }
		public Component[] GetComponentsInChildren(Type t)
		{
			List<Component> found = new List<Component>();
			if (typeof(Component).IsAssignableFrom(t)) Collect(this, t, found);
			return found.ToArray();
		}
		static void Collect(GameObject go, Type t, List<Component> found)
		{
			if (!go.activeInHierarchy) return;
			found.AddRange(go.components.Where(c => t.IsInstanceOfType(c) && !c.destroyed));
			foreach (Transform child in go.transform.children.ToArray()) Collect(child.gameObject, t, found);
		}

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		/// <summary>
		/// Unity sends no messages to inactive objects. This calls the receivers even when the
		/// object is inactive in the hierarchy.
		/// </summary>
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
			{
				MethodInfo m = Engine.FindMessage(b.GetType(), method, value);
				if (m == null) continue;
				received = true;
				object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
				try
				{
					object result = m.Invoke(b, args);
					if (result is IEnumerator) b.StartCoroutine((IEnumerator)result);
				}
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + method + " has no receiver! (" + name + ")");
		}

		public static GameObject Find(string path)
		{
			string[] parts = path.Trim('/').Split('/');
			foreach (GameObject go in Engine.Objects)
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.parent;
					match = t != null && t.name == parts[i];
				}
				if (match && (!path.StartsWith("/") || t.parent == null)) return go;
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go == null ? null : go.transform; } }
		public override string name { get { return go == null ? base.name : go.name; } set { if (go == null) base.name = value; else go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		/// <summary>Every visible object has a renderer in the engine; here one is added on first use.</summary>
		public Renderer renderer
		{
			get { return (Renderer)go.GetComponent(typeof(Renderer)) ?? go.AddComponent<MeshRenderer>(); }
		}

		public Component GetComponent(Type t) { return go.GetComponent(t); }
		public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public Component GetComponentInChildren(Type t) { return go.GetComponentInChildren(t); }
		public Component[] GetComponentsInChildren(Type t) { return go.GetComponentsInChildren(t); }
		public void SendMessage(string method) { go.SendMessage(method); }
		public void SendMessage(string method, object value) { go.SendMessage(method, value); }
		public void SendMessage(string method, object value, SendMessageOptions options) { go.SendMessage(method, value, options); }
	}

	public class Behaviour : Component
	{
		[SerializeField] private bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (this is MonoBehaviour && go != null && go.activeInHierarchy) Engine.EnabledChanged((MonoBehaviour)this, value);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string method) { return StartCoroutine(method, null); }
		public Coroutine StartCoroutine(string method, object value)
		{
			MethodInfo m = Engine.FindMessage(GetType(), method, value);
			if (m == null) { Debug.LogError("Coroutine '" + method + "' couldn't be started!"); return null; }
			return StartCoroutine((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value }));
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }
}
