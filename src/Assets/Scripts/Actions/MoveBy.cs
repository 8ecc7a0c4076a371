/*
 * Moves a game element's world position by a fixed offset over the duration, counted from the
 * position it has when started.
 */
using UnityEngine;

namespace Actions
{
	/// <summary>
	/// Moves by an offset from where it starts
	/// </summary>
	public class MoveBy : ActionInterval
	{
		private readonly Vector3 m_delta;
		private Vector3 m_start;

		private MoveBy(float timeDelta, Vector3 delta) : base(timeDelta)
		{
			m_delta = delta;
		}

		public static MoveBy Create(float timeDelta, Vector3 delta)
		{
			return new MoveBy(timeDelta, delta);
		}

		public override void StartWithTarget(GameElement target)
		{
			base.StartWithTarget(target);
			m_start = target.transform.position;
		}

		protected override void Update(float progress)
		{
			// Example: start (0,0,0), offset (10,0,0) and progress 0.5 give (5,0,0); a restart
			// under Repeat adds the offset again.
			m_target.transform.position = m_start + m_delta * progress;
		}
	}
}
