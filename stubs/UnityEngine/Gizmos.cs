// Stand-in for Unity's UnityEngine.Gizmos: editor drawing, which the player does not show.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color { get; set; }

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
