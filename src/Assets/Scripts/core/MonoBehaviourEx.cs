using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Behaviour of the framework: updated every frame through DoUpdate unless frozen, with one-shot timers
/// and lookup of its children.
/// </summary>
public class MonoBehaviourEx : MonoBehaviour
{
	private bool m_frozen;

	public bool frozen
	{
		get { return m_frozen; }
	}

	private void Update()
	{
		if (!m_frozen)
		{
			DoUpdate(UnityEngine.Time.deltaTime);
		}
	}

	/// <summary>
	/// Called every frame while the object is neither frozen nor disabled
	/// </summary>
	public virtual void DoUpdate(float timeDelta)
	{
	}

	public void Freeze()
	{
		if (!m_frozen)
		{
			m_frozen = true;
			OnFreeze();
		}
	}

	public void UnFreeze()
	{
		if (m_frozen)
		{
			m_frozen = false;
			OnUnFreeze();
		}
	}

	public virtual void OnFreeze()
	{
	}

	public virtual void OnUnFreeze()
	{
	}

	/// <summary>
	/// Calls onFire once, after the given time; the timer lives on this object and is frozen with it
	/// </summary>
	public Timer AddTimer(float seconds, Action<Timer> onFire)
	{
		Timer timer = gameObject.AddComponent<Timer>();
		timer.Init(seconds, onFire);
		if (m_frozen)
		{
			timer.Freeze();
		}
		return timer;
	}

	/// <summary>
	/// The child component of type T on the object of that name; an empty name takes any
	/// </summary>
	public T GetObject<T>(string name) where T : Component
	{
		foreach (T found in GetComponentsInChildren<T>(true))
		{
			if (name.Length == 0 || found.name == name)
			{
				return found;
			}
		}
		return null;
	}

	protected IEnumerable<T> GetObjects<T>() where T : Component
	{
		return GetComponentsInChildren<T>(true);
	}
}
