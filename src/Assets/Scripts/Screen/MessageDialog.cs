using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a message until it is clicked, or until its time is over
/// </summary>
public class MessageDialog : Screen
{
	private static readonly Queue<Tuple<string, Action<MessageDialog>, float>> s_messages = new Queue<Tuple<string, Action<MessageDialog>, float>>();

	[SerializeField] private TextMesh m_text;
	[SerializeField] private Button m_btnOk;
	[SerializeField] private ColorPlane m_fade;

	private Action<MessageDialog> m_onClose;
	private bool m_closed;

	/// <summary>
	/// Opens the message screen over the current one; with seconds above zero it closes by itself
	/// </summary>
	public static void DoShow(string template, string text, Action<MessageDialog> onClose = null, float seconds = 0f)
	{
		s_messages.Enqueue(Tuple.Create(text, onClose, seconds));
		App.LoadScreen(template);
	}

	public override void Awake()
	{
		base.Awake();
		m_fade.CoverScreen(0f, 0.5f);
		if (s_messages.Count > 0)
		{
			Tuple<string, Action<MessageDialog>, float> message = s_messages.Dequeue();
			m_text.text = message.Item1;
			m_onClose = message.Item2;
			if (message.Item3 > 0f)
			{
				AddTimer(message.Item3, t => Close());
			}
		}
	}

	public override void Start()
	{
		base.Start();
		m_btnOk.onMouseClick += a => Close();
		m_fade.onMouseClick += a => Close();
	}

	private void Close()
	{
		if (m_closed)
		{
			return;
		}
		m_closed = true;
		if (m_onClose != null)
		{
			m_onClose(this);
		}
		m_screenStack.Pop(this);
	}
}
