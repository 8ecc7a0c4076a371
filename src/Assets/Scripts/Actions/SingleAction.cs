namespace Actions
{
	/// <summary>
	/// An action run on a game element, step by step, until it is done
	/// </summary>
	public abstract class SingleAction
	{
		protected GameElement m_target;

		public virtual float duration
		{
			get { return 0f; }
		}

		public abstract bool isDone { get; }

		public virtual void StartWithTarget(GameElement target)
		{
			m_target = target;
		}

		public abstract void Step(float timeDelta);
	}
}
