namespace Actions
{
	/// <summary>
	/// Fades from opaque to transparent
	/// </summary>
	public class FadeOut : ActionInterval
	{
		private FadeOut(float timeDelta) : base(timeDelta)
		{
		}

		public static FadeOut Create(float timeDelta)
		{
			return new FadeOut(timeDelta);
		}

		protected override void Update(float progress)
		{
			m_target.opacity = 1f - progress;
		}
	}
}
