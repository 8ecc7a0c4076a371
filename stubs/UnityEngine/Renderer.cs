// Stand-in for Unity's UnityEngine.Renderer: whether an object is drawn, and with which material.
// Reading material gives this renderer its own copy, as in Unity.
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] Material m_material = new Material(Shader.Find("Standard"));
		bool m_ownsMaterial;

		public bool enabled = true;

		public Material material
		{
			get
			{
				if (!m_ownsMaterial)
				{
					m_material = new Material(m_material);
					m_ownsMaterial = true;
				}
				return m_material;
			}
			set
			{
				m_material = value;
				m_ownsMaterial = true;
			}
		}
	}
}
