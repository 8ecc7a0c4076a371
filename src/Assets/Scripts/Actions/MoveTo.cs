/*
 * Moves a game element's world position in a straight line to a fixed point over the duration.
 */
using UnityEngine;

namespace Actions
{
	/// <summary>
	/// Moves to a world position
	/// </summary>
	public class MoveTo : ActionInterval
	{
		private readonly Vector3 m_position;
		private Vector3 m_start;

		private MoveTo(float timeDelta, Vector3 position) : base(timeDelta)
		{
			m_position = position;
		}

		public static MoveTo Create(float timeDelta, Vector3 position)
		{
			return new MoveTo(timeDelta, position);
		}

		public override void StartWithTarget(GameElement target)
		{
			base.StartWithTarget(target);
			m_start = target.transform.position;
		}

		protected override void Update(float progress)
		{
			// Interpolates from the start captured in StartWithTarget: start (0,0,0), target
			// (100,0,0) and progress 0.25 give (25,0,0).
			m_target.transform.position = Vector3.Lerp(m_start, m_position, progress);
		}
	}
}
