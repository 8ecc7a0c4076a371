// Stand-in for Unity's UnityEngine.Screen: the player's window, 1920 x 1080.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width
		{
			get { return 1920; }
		}

		public static int height
		{
			get { return 1080; }
		}

		public static bool fullScreen { get; set; }
	}
}
