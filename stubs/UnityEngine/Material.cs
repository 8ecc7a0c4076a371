// Stand-in for Unity's UnityEngine.Material: a shader, a colour, a render queue and float properties.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, float> m_floats;

		public Shader shader;
		public Color color = Color.white;
		public int renderQueue;

		public Material(Shader shader)
		{
			this.shader = shader;
			m_floats = new Dictionary<string, float>();
		}

		public Material(Material source)
		{
			shader = source.shader;
			color = source.color;
			renderQueue = source.renderQueue;
			m_floats = new Dictionary<string, float>(source.m_floats);
		}

		public void SetFloat(string propertyName, float value)
		{
			m_floats[propertyName] = value;
		}
	}
}
