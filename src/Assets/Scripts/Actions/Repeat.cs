/*
 * Runs one interval action a set number of times in a row, for that action's duration times the
 * count.
 */
namespace Actions
{
	/// <summary>
	/// Runs an action a number of times
	/// </summary>
	public class Repeat : ActionInterval
	{
		private readonly ActionInterval m_action;
		private readonly int m_times;
		private int m_count;
		private float m_stepped;

		protected Repeat(ActionInterval action, int times) : base(action.duration * times)
		{
			m_action = action;
			m_times = times;
		}

		public static Repeat Create(ActionInterval action, int times)
		{
			return new Repeat(action, times);
		}

		public override bool isDone
		{
			get { return m_count >= m_times; }
		}

		public override void StartWithTarget(GameElement target)
		{
			base.StartWithTarget(target);
			m_count = 0;
			m_stepped = 0f;
			m_action.StartWithTarget(target);
		}

		protected override void Update(float progress)
		{
			// Passes on only the time gone since the last step, taken from the shared elapsed
			// total.
			m_action.Step(m_elapsed - m_stepped);
			m_stepped = m_elapsed;
			// The count rises when a run ends, and the inner action is restarted only while runs
			// are left; isDone turns true after the last run.
			if (m_action.isDone && ++m_count < m_times)
			{
				m_action.StartWithTarget(m_target);
			}
		}
	}
}
