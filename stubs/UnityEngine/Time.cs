// Stand-in for Unity's UnityEngine.Time: the player's fixed frame time and the time since the start.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime
		{
			get { return PlayerLoop.frameTime; }
		}

		public static float time
		{
			get { return PlayerLoop.time; }
		}
	}
}
