using UnityEngine;

/// <summary>
/// A game scene (a level, the story, the end of a level): the one running is the current scene
/// </summary>
public class Scene : Screen
{
	public enum ZoneScrollType
	{
		Bottom
	}

	private static Scene s_currentScene;

	public static Scene CurrentScene
	{
		get { return s_currentScene; }
	}

	public override void Awake()
	{
		s_currentScene = this;
		base.Awake();
	}

	/// <summary>
	/// Moves the arrow buttons of the current scene by offset in time
	/// </summary>
	public static void MoveArrowScroll(ZoneScrollType type, float time, Vector3 offset)
	{
		foreach (Button arrow in s_currentScene.GetObjects<Button>())
		{
			arrow.RunAction(Actions.MoveBy.Create(time, offset));
		}
	}
}
