using UnityEngine;

/// <summary>
/// Edges and middle of the virtual screen, in its pixels
/// </summary>
public static class UI
{
	public static float leftSide
	{
		get { return 0f; }
	}

	public static float bottomSide
	{
		get { return 0f; }
	}

	public static float topSide
	{
		get { return App.ScreenHeight; }
	}

	public static Vector2 middle
	{
		get { return new Vector2(App.ScreenWidth / 2f, App.ScreenHeight / 2f); }
	}
}
