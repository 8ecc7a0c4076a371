using Actions;
using UnityEngine;

/// <summary>
/// A visible part of a screen: shown or hidden, with an opacity and running actions
/// </summary>
public class GameElement : MonoBehaviourEx
{
	[SerializeField] private float m_opacity = 1f;
	private ActionManager m_actionManager;

	public ActionManager actionManager
	{
		get
		{
			if (m_actionManager == null)
			{
				m_actionManager = new ActionManager(this);
			}
			return m_actionManager;
		}
	}

	/// <summary>
	/// Opacity of its text, or else of its picture
	/// </summary>
	public float opacity
	{
		get { return m_opacity; }
		set
		{
			m_opacity = value;
			TextMesh text = GetComponent<TextMesh>();
			Renderer picture = GetComponent<Renderer>();
			if (text != null)
			{
				text.FadeInOldWay(value);
			}
			else if (picture != null)
			{
				Color color = picture.material.color;
				color.a = value;
				picture.material.color = color;
			}
		}
	}

	/// <summary>
	/// Starts the action; several can run at once
	/// </summary>
	public void RunAction(SingleAction action)
	{
		actionManager.Run(action);
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);
		if (m_actionManager != null)
		{
			m_actionManager.Update(timeDelta);
		}
	}
}
