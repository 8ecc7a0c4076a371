namespace Actions
{
	/// <summary>
	/// Runs an action over and over
	/// </summary>
	public class Cyclic : Repeat
	{
		private Cyclic(ActionInterval action) : base(action, int.MaxValue)
		{
		}

		public static Cyclic Create(ActionInterval action)
		{
			return new Cyclic(action);
		}
	}
}
