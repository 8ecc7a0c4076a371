// Stand-in for Unity's UnityEngine.UI namespace (uGUI): HOGenerator imports it and uses none of it.
namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
	}
}
