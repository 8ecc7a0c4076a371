// Stand-in for Unity's UnityEngine.LayerMask: the project's layers are Unity's built-in ones and PERSPECTIVE.
using System;

namespace UnityEngine
{
	public struct LayerMask
	{
		static readonly string[] s_layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "PERSPECTIVE" };

		public static int NameToLayer(string layerName)
		{
			return Array.IndexOf(s_layers, layerName);
		}
	}
}
