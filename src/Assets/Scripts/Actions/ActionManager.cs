/*
 * Keeps the actions running on one game element. Run starts each one on that element and adds it
 * to the list. Update steps every action by the frame's time and drops each one that then reports
 * done.
 */
using System.Collections.Generic;

namespace Actions
{
	/// <summary>
	/// The actions running on a game element
	/// </summary>
	public class ActionManager
	{
		private readonly GameElement m_target;
		private readonly List<SingleAction> m_actions = new List<SingleAction>();

		public ActionManager(GameElement target)
		{
			m_target = target;
		}

		public void Run(SingleAction action)
		{
			action.StartWithTarget(m_target);
			m_actions.Add(action);
		}

		public void Update(float timeDelta)
		{
			// Loops over a copy, so removing finished actions, or a callback that runs a new
			// action, does not disturb the loop.
			foreach (SingleAction action in m_actions.ToArray())
			{
				action.Step(timeDelta);
				if (action.isDone)
				{
					m_actions.Remove(action);
				}
			}
		}

		public void RemoveAllActions()
		{
			m_actions.Clear();
		}

		public void RemoveAllActionByType<T>()
		{
			m_actions.RemoveAll(action => action is T);
		}
	}
}
