/*
 * Runs actions one after another on the same element, for the sum of their durations. Each action
 * starts only when its turn comes, so it captures the element's state at that moment.
 */
namespace Actions
{
	/// <summary>
	/// Runs actions one after another
	/// </summary>
	public class Sequence : ActionInterval
	{
		private readonly SingleAction[] m_actions;
		private int m_index;
		private bool m_running;
		private float m_stepped;

		private Sequence(SingleAction[] actions) : base(Total(actions))
		{
			m_actions = actions;
		}

		private static float Total(SingleAction[] actions)
		{
			float total = 0f;
			foreach (SingleAction action in actions)
			{
				total += action.duration;
			}
			return total;
		}

		public static Sequence Create(params SingleAction[] actions)
		{
			return new Sequence(actions);
		}

		public override bool isDone
		{
			// Done once the index has passed the last action, so an empty sequence is done at
			// once.
			get { return m_index >= m_actions.Length; }
		}

		public override void StartWithTarget(GameElement target)
		{
			base.StartWithTarget(target);
			m_index = 0;
			m_running = false;
			m_stepped = 0f;
		}

		protected override void Update(float progress)
		{
			// The frame's whole delta goes to the current action. Once it finishes, the next ones
			// are started and stepped with zero, so instant actions such as a function call run in
			// the same frame.
			float timeDelta = m_elapsed - m_stepped;
			m_stepped = m_elapsed;
			while (m_index < m_actions.Length)
			{
				SingleAction action = m_actions[m_index];
				if (!m_running)
				{
					action.StartWithTarget(m_target);
					m_running = true;
				}
				action.Step(timeDelta);
				timeDelta = 0f;
				if (!action.isDone)
				{
					return;
				}
				m_index++;
				m_running = false;
			}
		}
	}
}
