using UnityEngine;

/// <summary>
/// Shows its logo for a while, or until it is clicked, then goes on to the next scene
/// </summary>
public class LogoScreen : Screen
{
	[SerializeField] protected Sprite m_logo;
	[SerializeField] protected float m_duration = 3f;
	[SerializeField] protected string m_nextScene;

	protected bool m_finishing;
	protected Timer m_endTimer;

	public override void Start()
	{
		base.Start();
		m_logo.onMouseClick += Finish;
		InitTimer();
	}

	protected void InitTimer()
	{
		m_endTimer = AddTimer(m_duration, t => Finish());
	}

	protected virtual void Finish(MouseResponder mrsp = null)
	{
		if (!m_finishing)
		{
			m_finishing = true;
			App.LoadLevel(m_nextScene);
		}
	}
}
