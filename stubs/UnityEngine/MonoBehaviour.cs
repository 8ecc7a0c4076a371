// Stand-in for Unity's UnityEngine.MonoBehaviour: coroutines and delayed calls run by the player loop.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_awoken;
		internal bool m_started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var coroutine = new Coroutine(this, routine);
			PlayerLoop.StartCoroutine(coroutine);
			return coroutine;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			PlayerLoop.StopCoroutines(c => c.m_owner == this && c.m_routine == routine);
		}

		public void StopAllCoroutines()
		{
			PlayerLoop.StopCoroutines(c => c.m_owner == this);
		}

		public void Invoke(string methodName, float time)
		{
			PlayerLoop.Invoke(this, methodName, Time.time + time);
		}
	}
}
