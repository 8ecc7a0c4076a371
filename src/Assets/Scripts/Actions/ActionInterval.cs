using UnityEngine;

namespace Actions
{
	/// <summary>
	/// An action that takes its duration: Update gets the part of it gone, from 0 to 1
	/// </summary>
	public abstract class ActionInterval : SingleAction
	{
		private readonly float m_duration;
		protected float m_elapsed;

		protected ActionInterval(float duration)
		{
			m_duration = duration;
		}

		public override float duration
		{
			get { return m_duration; }
		}

		public override bool isDone
		{
			get { return m_elapsed >= m_duration; }
		}

		public override void StartWithTarget(GameElement target)
		{
			base.StartWithTarget(target);
			m_elapsed = 0f;
		}

		public override void Step(float timeDelta)
		{
			m_elapsed += timeDelta;
			Update(m_duration > 0f ? Mathf.Clamp01(m_elapsed / m_duration) : 1f);
		}

		protected abstract void Update(float progress);
	}
}
