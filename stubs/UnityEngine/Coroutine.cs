// Stand-in for Unity's UnityEngine.Coroutine: a routine that its owner runs frame by frame.
using System.Collections;

namespace UnityEngine
{
	public sealed class Coroutine
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal float m_resumeTime;
		internal bool m_stopped;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
		}
	}
}
