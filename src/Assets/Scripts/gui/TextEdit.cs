using System;
using UnityEngine;

/// <summary>
/// A field for typing: while it has the focus, each typed character that passes SymbolValidating is
/// added, Backspace takes the last away, and Enter ends the focus. A click on editField gives it the focus.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class TextEdit : MouseResponder
{
	[SerializeField] private MouseResponder m_editField;

	private bool m_focused = true;

	public Action<TextEdit> onFocusOut;
	public Action<TextEdit> onTextChange;
	public Func<char, bool> SymbolValidating;

	public MouseResponder editField
	{
		get { return m_editField; }
	}

	public string Text
	{
		get { return GetComponent<TextMesh>().text; }
		set { GetComponent<TextMesh>().text = value; }
	}

	private void Awake()
	{
		m_editField.onMouseClick = field => m_focused = true;
	}

	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);
		if (!m_focused)
		{
			return;
		}
		if (Input.GetKeyDown(KeyCode.Backspace) && Text.Length > 0)
		{
			Text = Text.Substring(0, Text.Length - 1);
			Changed();
		}
		foreach (char c in UnityEngine.Input.inputString)
		{
			if (!char.IsControl(c) && (SymbolValidating == null || SymbolValidating(c)))
			{
				Text += c;
				Changed();
			}
		}
		if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			m_focused = false;
			if (onFocusOut != null)
			{
				onFocusOut(this);
			}
		}
	}

	private void Changed()
	{
		if (onTextChange != null)
		{
			onTextChange(this);
		}
	}
}
