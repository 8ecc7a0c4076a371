// Stand-in for Unity's UnityEngine.Object: a destroyed object compares equal to null and is false,
// Destroy takes effect at the end of the frame, Instantiate copies a hierarchy with its components.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string m_name = string.Empty;
		internal bool m_destroyed;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.m_destroyed;
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
			{
				return IsNull(a) && IsNull(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Compares references only, so a destroyed object's Equals(null) is false here, while
		/// Unity's Equals counts a destroyed object as equal to null, as == does.
		/// </summary>
		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		public static void Destroy(Object obj)
		{
			PlayerLoop.Destroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			PlayerLoop.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component).gameObject;
			while (go.transform.parent != null)
			{
				go = go.transform.parent.gameObject;
			}
			go.m_keepOnLoad = true;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			foreach (GameObject go in PlayerLoop.sceneObjects)
			{
				if (go.activeInHierarchy)
				{
					// Only components are gathered, so FindObjectsOfType<GameObject>() gives an
					// empty array here, unlike Unity, which returns the active GameObjects.
					foreach (Component c in go.m_components)
					{
						if (c is T t)
						{
							found.Add(t);
						}
					}
				}
			}
			return found.ToArray();
		}

		public static Object Instantiate(Object original)
		{
			// A null original throws NullReferenceException here, where Unity throws
			// ArgumentException.
			GameObject source = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyHierarchy(source, map);
			copy.name = source.name + "(Clone)";
			copy.transform.position = source.transform.position;
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopySerializedFields(pair.Key, pair.Value, map);
				}
			}
			PlayerLoop.AwakeCopies(map.Values);
			return original is GameObject ? copy : map[original];
		}

		static GameObject CopyHierarchy(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.m_active = source.m_active;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.eulerAngles = source.transform.eulerAngles;
			foreach (Component c in source.m_components)
			{
				if (!(c is Transform))
				{
					map[c] = copy.AddComponentSilently(c.GetType());
				}
			}
			for (int i = 0; i < source.transform.childCount; i++)
			{
				GameObject child = CopyHierarchy(source.transform.GetChild(i).gameObject, map);
				child.transform.SetParentLocal(copy.transform);
			}
			return copy;
		}

		// Unity copies the serialized state of a component: its public and [SerializeField] fields,
		// with references into the copied hierarchy pointed at the copies.
		static void CopySerializedFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// Public fields marked [NonSerialized] are copied too, unlike Unity, and a
					// list or array is shared with the copy, where Unity gives the copy its own.
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
					{
						object value = f.GetValue(from);
						Object asObject = value as Object;
						if (!ReferenceEquals(asObject, null) && map.ContainsKey(asObject))
						{
							value = map[asObject];
						}
						f.SetValue(to, value);
					}
				}
			}
		}
	}
}
