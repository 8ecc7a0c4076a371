/*
 * Scales a game element's local x and y to a fixed size over the duration and leaves z as it was
 * at start.
 */
using UnityEngine;

namespace Actions
{
	/// <summary>
	/// Scales to a size
	/// </summary>
	public class ScaleTo : ActionInterval
	{
		private readonly Vector2 m_scale;
		private Vector3 m_start;

		private ScaleTo(float timeDelta, Vector2 scale) : base(timeDelta)
		{
			m_scale = scale;
		}

		/// <summary>
		/// A single number scales both axes alike: Create(1, 2) ends at (2, 2, z).
		/// </summary>
		public static ScaleTo Create(float timeDelta, float scale)
		{
			return new ScaleTo(timeDelta, new Vector2(scale, scale));
		}

		public static ScaleTo Create(float timeDelta, Vector2 scale)
		{
			return new ScaleTo(timeDelta, scale);
		}

		public override void StartWithTarget(GameElement target)
		{
			base.StartWithTarget(target);
			m_start = target.transform.localScale;
		}

		protected override void Update(float progress)
		{
			// Example: going from (1,1,1) to (3,2), progress 0.5 gives (2, 1.5, 1).
			m_target.transform.localScale = Vector3.Lerp(m_start, new Vector3(m_scale.x, m_scale.y, m_start.z), progress);
		}
	}
}
