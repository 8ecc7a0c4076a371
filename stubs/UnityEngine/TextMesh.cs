// Stand-in for Unity's UnityEngine.TextMesh: a text drawn in the scene (it brings a MeshRenderer).
namespace UnityEngine
{
	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = string.Empty;
		public Color color = Color.white;
		public float lineSpacing = 1f;
		public float characterSize = 1f;
	}
}
