using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The screens shown one over another: a screen put on the stack stands in front of all that is
/// shown, the one under it resigns the top (and is frozen), and it gets the top back when the
/// screen over it goes
/// </summary>
public class ScreenStack
{
	private const float c_zStep = 100f;
	private readonly List<Screen> m_screens = new List<Screen>();

	public Screen Top()
	{
		m_screens.RemoveAll(s => s == null);
		return m_screens.Count > 0 ? m_screens[m_screens.Count - 1] : null;
	}

	public void Push(Screen screen)
	{
		Screen top = Top();
		if (top != null)
		{
			float z = 0f;
			foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			{
				if (t.parent == null && t.position.z - c_zStep < z)
				{
					z = t.position.z - c_zStep;
				}
			}
			screen.transform.position = new Vector3(screen.transform.position.x, screen.transform.position.y, z);
			top.OnResignTop();
		}
		m_screens.Add(screen);
		screen.m_screenStack = this;
		screen.FadeIn(1f);
	}

	/// <summary>
	/// Takes the screen away and destroys it
	/// </summary>
	public void Pop(Screen screen)
	{
		bool wasTop = Top() == screen;
		if (!m_screens.Remove(screen))
		{
			return;
		}
		screen.OnLeave();
		screen.FadeOut();
		UnityEngine.Object.Destroy(screen.gameObject);
		if (wasTop && Top() != null)
		{
			Top().OnBecameTop();
		}
	}
}
