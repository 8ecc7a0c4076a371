using UnityEngine;

namespace Actions
{
	/// <summary>
	/// Scales by a factor of the size it starts with
	/// </summary>
	public class ScaleBy : ActionInterval
	{
		private readonly float m_scale;
		private Vector3 m_start;

		private ScaleBy(float timeDelta, float scale) : base(timeDelta)
		{
			m_scale = scale;
		}

		public static ScaleBy Create(float timeDelta, float scale)
		{
			return new ScaleBy(timeDelta, scale);
		}

		/// <summary>
		/// The scaling back
		/// </summary>
		public ScaleBy Reverse()
		{
			return new ScaleBy(duration, 1f / m_scale);
		}

		public override void StartWithTarget(GameElement target)
		{
			base.StartWithTarget(target);
			m_start = target.transform.localScale;
		}

		protected override void Update(float progress)
		{
			Vector3 end = new Vector3(m_start.x * m_scale, m_start.y * m_scale, m_start.z);
			m_target.transform.localScale = Vector3.Lerp(m_start, end, progress);
		}
	}
}
