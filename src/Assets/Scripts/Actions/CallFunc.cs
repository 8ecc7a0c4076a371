/*
 * Wraps a function as an action with no duration. Its first Step marks it done and then calls the
 * function, so the manager drops it after that same frame.
 */
using System;

namespace Actions
{
	/// <summary>
	/// Calls a function, at once
	/// </summary>
	public class CallFunc : SingleAction
	{
		private readonly Action m_function;
		private bool m_called;

		private CallFunc(Action function)
		{
			m_function = function;
		}

		public static CallFunc Create(Action function)
		{
			return new CallFunc(function);
		}

		public override bool isDone
		{
			get { return m_called; }
		}

		public override void StartWithTarget(GameElement target)
		{
			base.StartWithTarget(target);
			m_called = false;
		}

		public override void Step(float timeDelta)
		{
			m_called = true;
			m_function();
		}
	}
}
