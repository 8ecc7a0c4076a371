// Stand-in for Unity's UnityEngine.Transform: a world position is the parent's world position plus
// the local one (the game's 2D layout uses no rotated or scaled parents); setting the parent keeps
// the world position, as Unity's parent setter does.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		[SerializeField] Vector3 m_localPosition;
		[SerializeField] Vector3 m_localScale = Vector3.one;
		[SerializeField] Vector3 m_eulerAngles;

		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 world = position;
				SetParentLocal(value);
				position = world;
			}
		}

		internal void SetParentLocal(Transform value)
		{
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = value;
			if (value != null)
			{
				value.m_children.Add(this);
			}
		}

		public Vector3 position
		{
			get { return m_parent == null ? m_localPosition : m_parent.position + m_localPosition; }
			set { m_localPosition = m_parent == null ? value : value - m_parent.position; }
		}

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 eulerAngles
		{
			get { return m_eulerAngles; }
			set { m_eulerAngles = value; }
		}

		public int childCount
		{
			get { return m_children.Count; }
		}

		public Transform GetChild(int index)
		{
			return m_children[index];
		}
	}
}
