// Builds one scene in code, as the engine would load it from a scene file (none exist): root
// objects with their components and the inspector values the code can't run without. Objects are
// built inactive and woken together at the end, after every field is set. Object references the
// table leaves unset are filled with blank placeholders of the field's type: a child object named
// after the field, or for a prefab field an inactive template; own managers already in the scene
// are reused.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Host
{
	public class Scene
	{
		readonly List<GameObject> roots = new List<GameObject>();
		readonly HashSet<string> prefabFields = new HashSet<string>();
		GameObject prefabs;

		public Scene(string name) { Name = name; }
		public string Name { get; private set; }

		/// <summary>A root object, named as the game finds it.</summary>
		public GameObject Root(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			roots.Add(go);
			return go;
		}

		public static GameObject Child(GameObject parent, string name) { return Child(parent, name, Vector3.zero); }
		public static GameObject Child(GameObject parent, string name, Vector3 localPosition)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			go.transform.localPosition = localPosition;
			return go;
		}

		/// <summary>A child object carrying one component.</summary>
		public static T Child<T>(GameObject parent, string name) where T : Component { return Child(parent, name).AddComponent<T>(); }
		public static T Child<T>(GameObject parent, string name, Vector3 localPosition) where T : Component { return Child(parent, name, localPosition).AddComponent<T>(); }

		/// <summary>An inactive template that the game instantiates (a prefab in the engine).</summary>
		public GameObject Prefab(string name)
		{
			if (prefabs == null) prefabs = Root("_prefabs(" + Name + ")");
			return Child(prefabs, name);
		}
		public T Prefab<T>(string name) where T : Component { return Prefab(name).AddComponent<T>(); }

		/// <summary>Fields by these names are prefabs: their placeholders are inactive templates.</summary>
		public void PrefabFields(params string[] names) { prefabFields.UnionWith(names); }

		/// <summary>Fills what the table left unset, then wakes the scene's objects.</summary>
		public void Finish()
		{
			foreach (GameObject root in roots.ToArray())
				foreach (Component c in AllComponents(root).ToArray()) Fill(c, 0);
			if (prefabs != null) prefabs.SetActive(false);
			foreach (GameObject root in roots)
				if (root != prefabs) root.SetActive(true);
		}

		IEnumerable<Component> AllComponents(GameObject go)
		{
			foreach (Component c in go.GetComponents(typeof(Component))) yield return c;
			foreach (Transform t in go.transform)
				foreach (Component c in AllComponents(t.gameObject)) yield return c;
		}

		void Fill(Component c, int depth)
		{
			if (!(c is MonoBehaviour) || depth > 3 || !IsGameType(c.GetType())) return;
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsStatic || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
					if (f.FieldType.IsArray && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
					{
						Array a = (Array)f.GetValue(c);
						for (int i = 0; a != null && i < a.Length; i++)
							if (a.GetValue(i) as Object == null) a.SetValue(Placeholder(c, f.Name + i, f.Name, f.FieldType.GetElementType(), depth), i);
					}
					else if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(c) as Object == null)
						f.SetValue(c, Placeholder(c, f.Name, f.Name, f.FieldType, depth));
				}
		}

		static bool IsGameType(Type t) { return t.Assembly.GetName().Name == "Game"; }

		object Placeholder(Component owner, string name, string field, Type type, int depth)
		{
			if (IsGameType(type) && !typeof(SpriteRoot).IsAssignableFrom(type) && !prefabFields.Contains(field))
			{
				Component same = roots.SelectMany(r => AllComponents(r)).FirstOrDefault(x => x.GetType() == type);
				if (same != null) return same;
			}
			if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
				return type.IsAbstract ? null : Activator.CreateInstance(type, true);
			GameObject go = prefabFields.Contains(field) ? Prefab(name) : Child(owner.gameObject, name);
			if (type == typeof(GameObject)) return go;
			if (type == typeof(Transform)) return go.transform;
			// A sprite field holds the game's own PackedSpriteManager, which the code casts such sprites to.
			Component c = go.AddComponent(type.IsAbstract || type == typeof(PackedSprite) ? typeof(PackedSpriteManager) : type);
			Fill(c, depth + 1);
			return c;
		}
	}
}
