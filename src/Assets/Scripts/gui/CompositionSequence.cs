using System;

/// <summary>
/// An animation of several sprites, its children, played together
/// </summary>
public class CompositionSequence : GameElement
{
	public Action<CompositionSequence> onFinish;

	/// <summary>
	/// Shows the animation and plays it once; onFinish follows its last frame
	/// </summary>
	public void ShowAndPlay()
	{
		Show();
		Sprite[] sprites = GetComponentsInChildren<Sprite>();
		int playing = sprites.Length;
		foreach (Sprite sprite in sprites)
		{
			sprite.PlayAnimation(ChangeType.StartToEnd).onFinish += () =>
			{
				if (--playing == 0 && onFinish != null)
				{
					onFinish(this);
				}
			};
		}
	}

	public void StopAndHide()
	{
		Hide();
	}
}
