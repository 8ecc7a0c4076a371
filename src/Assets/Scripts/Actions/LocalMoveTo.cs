/*
 * Moves a game element's local position, relative to its parent, in a straight line to a fixed
 * point over the duration.
 */
using UnityEngine;

namespace Actions
{
	/// <summary>
	/// Moves to a position in the parent
	/// </summary>
	public class LocalMoveTo : ActionInterval
	{
		private readonly Vector3 m_position;
		private Vector3 m_start;

		private LocalMoveTo(float timeDelta, Vector3 position) : base(timeDelta)
		{
			m_position = position;
		}

		public static LocalMoveTo Create(float timeDelta, Vector3 position)
		{
			return new LocalMoveTo(timeDelta, position);
		}

		public override void StartWithTarget(GameElement target)
		{
			base.StartWithTarget(target);
			// Captured on each start, not at construction, so an action restarted by Repeat begins
			// from where the element then stands.
			m_start = target.transform.localPosition;
		}

		protected override void Update(float progress)
		{
			m_target.transform.localPosition = Vector3.Lerp(m_start, m_position, progress);
		}
	}
}
