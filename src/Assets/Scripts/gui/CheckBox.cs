using System;
using UnityEngine;

/// <summary>
/// A box checked and unchecked by a click; onChange follows the clicks, not the Value setter
/// </summary>
public class CheckBox : MouseResponder
{
	[SerializeField] private bool m_value;

	public Action<CheckBox> onChange;

	public bool Value
	{
		get { return m_value; }
		set { m_value = value; }
	}

	private void Awake()
	{
		onMouseClick += Toggle;
	}

	private void Toggle(MouseResponder box)
	{
		m_value = !m_value;
		if (onChange != null)
		{
			onChange(this);
		}
	}
}
