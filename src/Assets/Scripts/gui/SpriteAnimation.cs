using System;

/// <summary>
/// A sprite's frames playing once; onFinish is raised at the last frame
/// </summary>
public class SpriteAnimation
{
	public Action onFinish;
}
