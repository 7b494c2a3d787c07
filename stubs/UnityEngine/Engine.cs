// Stand-in for the Unity engine's player loop. Unity is not rebuilt: the host calls Engine.Frame()
// once per frame, which loads requested levels through the host's scene loader, then runs Start,
// Update, coroutines, LateUpdate, end-of-frame coroutines and the destroys of that frame, in the
// engine's order. Game time advances by a fixed 1/30 s a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The yield instructions here only mark what a coroutine waits for: Engine holds each running
	/// coroutine as a stack of enumerators, runs it up to its next yield, and reads the yielded
	/// value to decide when it is ready again. Destroy only queues an object, so it stays in place
	/// until the end of that frame. LoadLevel's work runs at the start of the next Frame call.
	/// Messages such as Update are found by name through reflection and cached by type, name and
	/// argument type.
	/// </summary>
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Progress here is only 0 or 1, while Unity reports fractional progress during a load.
		/// </summary>
		public float progress { get { return isDone ? 1 : 0; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> routine = new Stack<IEnumerator>();
		internal object waitFor;
		internal int readyFrame;
		internal float readyTime;
		internal bool done;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
	}

	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<Action> loads = new List<Action>();
		static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
		static bool inEndOfFrame;

		/// <summary>Builds the named scene's objects; the host registers it.</summary>
		public static Action<string> SceneLoader;
		public static int FrameCount { get; private set; }
		public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToArray(); } }

		/// <summary>Destroys every object and coroutine, for a fresh start (tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			objects.Clear();
			coroutines.Clear();
			toDestroy.Clear();
			loads.Clear();
			Application.loadedLevelName = "";
			Time.time = 0;
			Time.timeScale = 1;
			NotificationServices.deviceToken = null;
		}

		internal static void Register(GameObject go) { objects.Add(go); }

		/// <summary>One frame of the player loop.</summary>
		public static void Frame()
		{
			FrameCount++;
			Time.time += Time.deltaTime * Time.timeScale;
			foreach (Action load in loads.ToArray()) { loads.Remove(load); load(); }
			foreach (MonoBehaviour b in Behaviours().Where(b => !b.started).ToArray())
				if (Runs(b)) CallStart(b);
			foreach (MonoBehaviour b in Behaviours().ToArray())
				if (Runs(b) && b.started) Call(b, "Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && Ready(c)) Resume(c);
			foreach (MonoBehaviour b in Behaviours().ToArray())
				if (Runs(b) && b.started) Call(b, "LateUpdate");
			inEndOfFrame = true;
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && c.waitFor is WaitForEndOfFrame) Resume(c);
			inEndOfFrame = false;
			foreach (Object o in toDestroy.ToArray()) DestroyNow(o);
			toDestroy.Clear();
			coroutines.RemoveAll(c => c.done);
			objects.RemoveAll(o => o.destroyed);
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return objects.Where(o => !o.destroyed).SelectMany(o => o.components.OfType<MonoBehaviour>());
		}
		static bool Runs(MonoBehaviour b) { return !b.destroyed && b.enabled && b.go.activeInHierarchy; }

		static void CallStart(MonoBehaviour b)
		{
			b.started = true;
			MethodInfo m = FindMessage(b.GetType(), "Start", null);
			if (m == null) return;
			object result = Invoke(b, m, null);
			if (result is IEnumerator) b.StartCoroutine((IEnumerator)result);
		}

		// ---- messages -------------------------------------------------------------------------

		/// <summary>The named method, public or not, declared on the type or a base, taking no
		/// argument or one that fits the value (null: the parameterless one first).</summary>
		internal static MethodInfo FindMessage(Type type, string name, object value)
		{
			string key = type.FullName + ":" + name + ":" + (value == null ? "" : value.GetType().FullName);
			MethodInfo found;
			if (messages.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo[] ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name).ToArray();
				found = value == null
					? ms.FirstOrDefault(m => m.GetParameters().Length == 0) ?? ms.FirstOrDefault(m => m.GetParameters().Length == 1 && !m.GetParameters()[0].ParameterType.IsValueType)
					: ms.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) ?? ms.FirstOrDefault(m => m.GetParameters().Length == 0);
			}
			messages[key] = found;
			return found;
		}

		static object Invoke(MonoBehaviour b, MethodInfo m, object[] args)
		{
			try { return m.Invoke(b, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static void Call(MonoBehaviour b, string name)
		{
			MethodInfo m = FindMessage(b.GetType(), name, null);
			if (m != null && m.GetParameters().Length == 0) Invoke(b, m, null);
		}

		// ---- lifecycle ------------------------------------------------------------------------

		internal static void Added(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && c.go.activeInHierarchy) Wake(b);
		}

		static void Wake(MonoBehaviour b)
		{
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			if (!b.destroyed && b.enabled && b.go.activeInHierarchy) Call(b, "OnEnable");
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			foreach (GameObject g in Tree(go).Where(g => g.activeSelf_ || g == go).ToArray())
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray())
				{
					if (active && b.go.activeInHierarchy) Wake(b);
					else if (!active)
					{
						StopCoroutines(b);
						if (b.awoken && b.enabled) Call(b, "OnDisable");
					}
				}
		}

		internal static void EnabledChanged(MonoBehaviour b, bool enabled)
		{
			if (enabled) Wake(b);
			else Call(b, "OnDisable");
		}

		internal static IEnumerable<GameObject> Tree(GameObject go)
		{
			yield return go;
			foreach (Transform t in go.transform.children.ToArray())
				foreach (GameObject g in Tree(t.gameObject)) yield return g;
		}

		internal static void Destroy(Object o)
		{
			if (o != null && !toDestroy.Contains(o)) toDestroy.Add(o);
		}

		static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			GameObject go = o as GameObject;
			if (go == null)
			{
				Component c = o as Component;
				if (c is MonoBehaviour) Dispose((MonoBehaviour)c);
				o.destroyed = true;
				if (c != null && c.go != null) c.go.components.Remove(c);
				return;
			}
			foreach (GameObject g in Tree(go).ToArray())
			{
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToArray()) Dispose(b);
				foreach (Component c in g.components) c.destroyed = true;
				g.destroyed = true;
			}
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
		}

		static void Dispose(MonoBehaviour b)
		{
			StopCoroutines(b);
			if (b.go.activeInHierarchy && b.enabled && b.awoken) Call(b, "OnDisable");
			if (b.awoken) Call(b, "OnDestroy");
		}

		// ---- scenes ---------------------------------------------------------------------------

		internal static AsyncOperation LoadLevel(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			loads.Add(() =>
			{
				if (!additive)
				{
					foreach (GameObject go in objects.Where(g => !g.destroyed && g.transform.parent == null && !g.keepOnLoad).ToArray())
						DestroyNow(go);
					Application.loadedLevelName = name;
				}
				if (SceneLoader != null) SceneLoader(name);
				else Debug.LogError("Level '" + name + "' couldn't be loaded: no scene loader");
				op.isDone = true;
			});
			return op;
		}

		// ---- coroutines -----------------------------------------------------------------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner };
			if (routine == null) { c.done = true; return c; }
			c.routine.Push(routine);
			coroutines.Add(c);
			Resume(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner)) c.done = true;
		}

		static bool Ready(Coroutine c)
		{
			object w = c.waitFor;
			if (w is Coroutine) return false;
			if (w is WaitForEndOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= c.readyTime - 1e-4f;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return FrameCount >= c.readyFrame;
		}

		/// <summary>Runs the coroutine up to its next yield; a nested IEnumerator runs inside it.</summary>
		static void Resume(Coroutine c)
		{
			while (!c.done)
			{
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; return; }
				IEnumerator top = c.routine.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; c.routine.Clear(); }
				if (!more)
				{
					if (c.routine.Count > 0) c.routine.Pop();
					if (c.routine.Count > 0) continue;
					Finish(c);
					return;
				}
				object y = top.Current;
				c.waitFor = y;
				if (y is IEnumerator) { c.routine.Push((IEnumerator)y); continue; }
				Coroutine inner = y as Coroutine;
				if (inner != null)
				{
					if (inner.done) continue;
					inner.waiters.Add(c);
					return;
				}
				if (y is WaitForSeconds) c.readyTime = Time.time + ((WaitForSeconds)y).seconds;
				else if (y is AsyncOperation && ((AsyncOperation)y).isDone) continue;
				else if (y is WaitForEndOfFrame && !inEndOfFrame) return;
				c.readyFrame = FrameCount + 1;
				if (y is WaitForEndOfFrame) c.waitFor = null;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			foreach (Coroutine w in c.waiters.ToArray())
				if (!w.done) { w.waitFor = null; Resume(w); }
			c.waiters.Clear();
		}
	}
}
