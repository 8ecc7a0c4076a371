using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A dialog that asks for a value of type T and gives it to its caller when it closes
/// </summary>
public class RequestDialog<T> : Screen
{
	private static readonly Queue<Tuple<Action<RequestDialog<T>>, string, object>> s_requests = new Queue<Tuple<Action<RequestDialog<T>>, string, object>>();

	[SerializeField] protected ColorPlane m_fade;

	protected object m_userInfo;
	protected string m_text;
	private Action<RequestDialog<T>> m_onClose;
	private bool m_closed;

	public T result { get; protected set; }

	/// <summary>
	/// Opens the dialog screen over the current one
	/// </summary>
	public static void DoShow(string template, Action<RequestDialog<T>> onClose, string text = null, object userInfo = null)
	{
		s_requests.Enqueue(Tuple.Create(onClose, text, userInfo));
		App.LoadScreen(template);
	}

	public override void Awake()
	{
		base.Awake();
		m_fade.CoverScreen(0f, 0.5f);
		if (s_requests.Count > 0)
		{
			Tuple<Action<RequestDialog<T>>, string, object> request = s_requests.Dequeue();
			m_onClose = request.Item1;
			m_text = request.Item2;
			m_userInfo = request.Item3;
		}
	}

	/// <summary>
	/// Gives the result to the caller and takes the dialog away
	/// </summary>
	protected virtual void Close()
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
		if (m_screenStack != null)
		{
			m_screenStack.Pop(this);
		}
	}
}
