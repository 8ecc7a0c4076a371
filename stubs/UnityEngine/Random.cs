// Stand-in for Unity's UnityEngine.Random: seedable; Range(int, int) leaves out max, Range(float, float) takes it in.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_random = new System.Random();

		public static void InitState(int seed)
		{
			s_random = new System.Random(seed);
		}

		public static int Range(int min, int max)
		{
			return max <= min ? min : min + s_random.Next(max - min);
		}

		public static float Range(float min, float max)
		{
			return min + (float)s_random.NextDouble() * (max - min);
		}
	}
}
