using System;
using UnityEngine;

/// <summary>
/// A part of a screen that takes the mouse. Each frame the top screen hands the mouse to the
/// nearest responder under the pointer (a lower z is nearer): enter and leave as the pointer moves,
/// down on a press, and a click when the press is let go over the same responder.
/// </summary>
public class MouseResponder : GameElement
{
	public Action<MouseResponder> onMouseClick;
	public Action<MouseResponder> onMouseDown;
	public Action<MouseResponder> onMouseEnter;
	public Action<MouseResponder> onMouseLeave;

	[SerializeField] private bool m_ignoreMouse;
	[SerializeField] private Vector3 m_spriteEndPos;

	/// <summary>
	/// The object a pointing device aims at by name: it is under the pointer whatever its size
	/// </summary>
	public static GameObject pointerTarget;

	private static MouseResponder s_hover;
	private static MouseResponder s_pressed;
	private static Action<Vector2> s_onDrag;
	private static Action<Vector2> s_onRelease;

	public bool ignoreMouse
	{
		get { return m_ignoreMouse; }
		set { m_ignoreMouse = value; }
	}

	/// <summary>
	/// Where the game is moving the object to
	/// </summary>
	public Vector3 spriteEndPos
	{
		get { return m_spriteEndPos; }
		set { m_spriteEndPos = value; }
	}

	public void Disable()
	{
		enabled = false;
	}

	public void LeftMouseClick(Vector2 pos)
	{
		if (onMouseClick != null)
		{
			onMouseClick(this);
		}
	}

	public void Destroy()
	{
		UnityEngine.Object.Destroy(gameObject);
	}

	/// <summary>
	/// Whether the point is on the object; one with no picture has no area
	/// </summary>
	public virtual bool Contains(Vector2 point)
	{
		return false;
	}

	/// <summary>
	/// Shown, on the screen, neither ignoring the mouse nor frozen
	/// </summary>
	public bool takesMouse
	{
		get
		{
			Vector3 p = transform.position;
			return gameObject.activeInHierarchy && !m_ignoreMouse && !frozen
				&& p.x >= 0f && p.x <= App.ScreenWidth && p.y >= 0f && p.y <= App.ScreenHeight;
		}
	}

	/// <summary>
	/// The responder that the mouse reaches at the point
	/// </summary>
	public static MouseResponder Pick(Vector2 point)
	{
		MouseResponder nearest = null;
		foreach (MouseResponder r in FindObjectsOfType<MouseResponder>())
		{
			if (r.takesMouse && (r.gameObject == pointerTarget || r.Contains(point)))
			{
				float z = r.transform.position.z;
				if (nearest == null || z < nearest.transform.position.z || (z == nearest.transform.position.z && r.gameObject == pointerTarget))
				{
					nearest = r;
				}
			}
		}
		return nearest;
	}

	internal static void Track(Action<Vector2> onDrag, Action<Vector2> onRelease)
	{
		s_onDrag = onDrag;
		s_onRelease = onRelease;
	}

	internal static void ProcessMouse()
	{
		Vector2 point = UnityEngine.Input.mousePosition;
		MouseResponder hover = Pick(point);
		if (hover != s_hover)
		{
			MouseResponder left = s_hover;
			s_hover = hover;
			if (left != null && left.onMouseLeave != null)
			{
				left.onMouseLeave(left);
			}
			if (hover != null && hover.onMouseEnter != null)
			{
				hover.onMouseEnter(hover);
			}
		}
		if (UnityEngine.Input.GetMouseButtonDown(0) && hover != null)
		{
			Button button = hover as Button;
			if (!hover.enabled && button != null && button.onDisabledClick != null)
			{
				button.onDisabledClick(button);
			}
			else if (hover.enabled)
			{
				s_pressed = hover;
				if (hover.onMouseDown != null)
				{
					hover.onMouseDown(hover);
				}
			}
		}
		if (s_onDrag != null && UnityEngine.Input.GetMouseButton(0))
		{
			s_onDrag(point);
		}
		if (UnityEngine.Input.GetMouseButtonUp(0))
		{
			Action<Vector2> release = s_onRelease;
			s_onDrag = null;
			s_onRelease = null;
			if (release != null)
			{
				release(point);
			}
			MouseResponder pressed = s_pressed;
			s_pressed = null;
			if (pressed != null && pressed == Pick(point) && pressed.enabled)
			{
				pressed.LeftMouseClick(point);
			}
		}
	}
}
