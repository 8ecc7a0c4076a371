// Stand-in for Unity's UnityEngine.Cursor: whether the system's pointer is shown.
namespace UnityEngine
{
	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}
}
