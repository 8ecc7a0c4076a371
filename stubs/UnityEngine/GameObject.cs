// Stand-in for Unity's UnityEngine.GameObject: components, activity, tags and lookup by name or tag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_components = new List<Component>();
		internal bool m_active = true;
		internal bool m_keepOnLoad;
		internal bool m_isAsset;
		readonly Transform m_transform;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			m_transform = AddComponentSilently(typeof(Transform)) as Transform;
			PlayerLoop.Register(this);
		}

		public Transform transform
		{
			get { return m_transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return m_active; }
		}

		public bool activeInHierarchy
		{
			get { return m_active && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			m_active = value;
		}

		public T AddComponent<T>() where T : Component
		{
			return AddComponent(typeof(T)) as T;
		}

		public Component AddComponent(Type type)
		{
			Component c = AddComponentSilently(type);
			PlayerLoop.Added(c);
			return c;
		}

		internal Component AddComponentSilently(Type type)
		{
			// Only the first type of each RequireComponent is added in this stub, while Unity also
			// adds the second and third.
			foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(required.m_Type0) == null)
				{
					AddComponent(required.m_Type0);
				}
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_gameObject = this;
			m_components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_components)
			{
				if (c is T t)
				{
					return t;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			return m_components.Find(type.IsInstanceOfType);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(this, found, includeInactive);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> found, bool includeInactive)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.m_components)
			{
				if (c is T t)
				{
					found.Add(t);
				}
			}
			for (int i = 0; i < go.transform.childCount; i++)
			{
				Collect(go.transform.GetChild(i).gameObject, found, includeInactive);
			}
		}

		public static GameObject Find(string name)
		{
			return PlayerLoop.sceneObjects.Find(go => go.name == name && go.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			return PlayerLoop.sceneObjects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
		}
	}
}
