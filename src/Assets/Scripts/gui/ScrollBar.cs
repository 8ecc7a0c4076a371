using System;
using UnityEngine;

/// <summary>
/// A bar from its position to the right, m_length long, with a knob dragged along it: Value 0 to 1;
/// onChange follows the dragging, not the Value setter
/// </summary>
public class ScrollBar : MouseResponder
{
	[SerializeField] protected Sprite m_knob;
	[SerializeField] private float m_length = 400f;

	private float m_value;

	public Action<ScrollBar> onChange;

	public float Value
	{
		get { return m_value; }
		set
		{
			m_value = Mathf.Clamp01(value);
			UpdateKnobPosition();
		}
	}

	private void Awake()
	{
		onMouseDown += bar => App.TrackMouse(Drag, Drag);
		m_knob.onMouseDown += onMouseDown;
	}

	private void Drag(Vector2 point)
	{
		Value = (point.x - transform.position.x) / m_length;
		if (onChange != null)
		{
			onChange(this);
		}
	}

	protected virtual void UpdateKnobPosition()
	{
		m_knob.transform.localPosition = new Vector3(m_value * m_length, 0f, -1f);
	}
}
