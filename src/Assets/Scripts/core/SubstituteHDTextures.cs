using UnityEngine;

/// <summary>
/// On a device with more pixels than the virtual screen, puts the HD pictures (Resources/hd) in place of the usual ones
/// </summary>
public static class SubstituteHDTextures
{
	public static void SubstituteIfHDDevice(MonoBehaviour target)
	{
		if (UnityEngine.Screen.width <= App.ScreenWidth)
		{
			return;
		}
		foreach (Sprite sprite in target.GetComponentsInChildren<Sprite>(true))
		{
			Texture hd = sprite.texture == null ? null : Resources.Load("hd/" + sprite.texture.name) as Texture;
			if (hd != null)
			{
				sprite.texture = hd;
			}
		}
	}
}
