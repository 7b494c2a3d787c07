// Stand-in for the Unity engine's Instantiate: clones an object with its whole hierarchy and
// components. Serialized fields (public or [SerializeField], not [NonSerialized]) are copied,
// [Serializable] plain objects by value, references into the cloned tree remapped to the clone;
// other fields keep what the constructor gave them. Awake and OnEnable run on the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Clone first builds the whole copy tree, filling the map from each original object to its
	/// copy, and only then copies fields, so Copy can point any reference into the hierarchy at its
	/// copy; Awake and OnEnable run last, once every field is set.
	/// </summary>
	static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject root = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(root, null, map);
			copy.name = root.name + "(Clone)";
			copy.transform.localPosition = position ?? root.transform.position;
			copy.transform.localRotation = rotation ?? root.transform.rotation;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
			foreach (GameObject go in Engine.Tree(copy).ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray()) Engine.Added(c);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, false);
			go.activeSelf_ = src.activeSelf_;
			go.layer = src.layer;
			go.tag = src.tag;
			map[src] = go;
			foreach (Component c in src.components.Where(c => !c.destroyed))
			{
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(n);
				map[c] = n;
			}
			Transform t = go.transform, s = src.transform;
			t.localPosition = s.localPosition;
			t.localRotation = s.localRotation;
			t.localScale = s.localScale;
			if (parent != null) t.SetParentRaw(parent);
			foreach (Transform child in s.children.Where(c => !c.destroyed).ToArray()) CloneTree(child.gameObject, t, map);
			return go;
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f))
					{
						object v = Copy(f.GetValue(src), f.FieldType, map, depth);
						if (v != Skip) f.SetValue(dst, v);
					}
		}

		static readonly object Skip = new object();

		static object Copy(object v, Type declared, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			// Copies follow the value's runtime type, so a derived object in a base-typed field
			// stays derived; Unity's serializer, without SerializeReference, keeps only the
			// declared type.
			Type t = v.GetType();
			Object uo = v as Object;
			if (uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : uo;
			}
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (depth > 7) return Skip;
			if (t.IsArray)
			{
				Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = Copy(a.GetValue(i), t.GetElementType(), map, depth + 1);
					n.SetValue(e == Skip ? null : e, i);
				}
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
				{
					object c = Copy(e, t.GetGenericArguments()[0], map, depth + 1);
					l.Add(c == Skip ? null : c);
				}
				return l;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System"))
			{
				object n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, n, t, map, depth + 1);
				return n;
			}
			return Skip;
		}
	}
}
