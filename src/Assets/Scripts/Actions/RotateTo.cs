/*
 * Turns a game element around z to a fixed angle over the duration and keeps its x and y angles.
 */
using UnityEngine;

namespace Actions
{
	/// <summary>
	/// Turns to an angle around z
	/// </summary>
	public class RotateTo : ActionInterval
	{
		private readonly float m_angle;
		private float m_start;

		private RotateTo(float timeDelta, float angle) : base(timeDelta)
		{
			m_angle = angle;
		}

		public static RotateTo Create(float timeDelta, float angle)
		{
			return new RotateTo(timeDelta, angle);
		}

		public override void StartWithTarget(GameElement target)
		{
			base.StartWithTarget(target);
			m_start = target.transform.eulerAngles.z;
		}

		protected override void Update(float progress)
		{
			Vector3 angles = m_target.transform.eulerAngles;
			// Interpolates plain degrees, not the shortest way: going from 350 to 10, progress 0.5
			// gives 180.
			m_target.transform.eulerAngles = new Vector3(angles.x, angles.y, Mathf.Lerp(m_start, m_angle, progress));
		}
	}
}
