using System;
using UnityEngine;

/// <summary>
/// Countdown that calls its handler at zero. Setting timeToFire restarts or extends it.
/// </summary>
public class Timer : MonoBehaviourEx
{
	private float m_timeToFire;
	private Action<Timer> m_onFire;
	private bool m_autoDestroy;
	private bool m_running;

	/// <summary>
	/// Starts the countdown anew; with autoDestroy the timer goes once it has fired
	/// </summary>
	public void Init(float seconds, Action<Timer> onFire, bool autoDestroy = true)
	{
		m_onFire = onFire;
		m_autoDestroy = autoDestroy;
		timeToFire = seconds;
	}

	public float timeToFire
	{
		get { return m_timeToFire; }
		set
		{
			m_timeToFire = value;
			m_running = true;
		}
	}

	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);
		if (!m_running)
		{
			return;
		}
		m_timeToFire -= timeDelta;
		if (m_timeToFire <= 0f)
		{
			m_running = false;
			if (m_onFire != null)
			{
				m_onFire(this);
			}
			if (!m_running)
			{
				m_timeToFire = 0f;
				if (m_autoDestroy)
				{
					UnityEngine.Object.Destroy(this);
				}
			}
		}
	}
}
