using UnityEngine;

/// <summary>
/// A screen of the game: it puts itself on the screen stack when it wakes, is frozen while another
/// screen stands over it, and the top one takes the input
/// </summary>
public class Screen : MonoBehaviourEx
{
	/// <summary>
	/// Full-screen catcher that swallows every click while it is shown
	/// </summary>
	public ColorPlane m_inputBlocker;

	protected internal ScreenStack m_screenStack;

	private float m_opacity = 1f;

	public float opacity
	{
		get { return m_opacity; }
	}

	public virtual void Awake()
	{
		m_inputBlocker.CoverScreen(-1000f, 0f);
		m_inputBlocker.Hide();
		App.screenStack.Push(this);
	}

	public virtual void Start()
	{
		NotificationCenter.Post("ScreenStarted", this);
	}

	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);
		if (App.screenStack.Top() == this)
		{
			App.Update();
		}
	}

	/// <summary>
	/// Called when the screen is taken off the stack
	/// </summary>
	public virtual void OnLeave()
	{
		m_screenStack = null;
	}

	public virtual void FadeIn(float to = 1f)
	{
		m_opacity = to;
	}

	public virtual void FadeOut()
	{
		m_opacity = 0f;
	}

	public virtual void OnResignTop()
	{
		Freeze();
	}

	public virtual void OnBecameTop()
	{
		UnFreeze();
	}

	public override void OnFreeze()
	{
		base.OnFreeze();
		foreach (MonoBehaviourEx b in GetComponentsInChildren<MonoBehaviourEx>(true))
		{
			b.Freeze();
		}
	}

	public override void OnUnFreeze()
	{
		base.OnUnFreeze();
		foreach (MonoBehaviourEx b in GetComponentsInChildren<MonoBehaviourEx>(true))
		{
			b.UnFreeze();
		}
	}

	private void OnApplicationFocus(bool focus)
	{
		if (App.screenStack.Top() == this)
		{
			App.Pause(!focus);
		}
	}
}
