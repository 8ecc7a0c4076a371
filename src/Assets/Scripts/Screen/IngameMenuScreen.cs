using UnityEngine;

/// <summary>
/// Menu over a level: back to the level, or to the main menu
/// </summary>
public class IngameMenuScreen : Screen
{
	[SerializeField] private Button m_btnResume;
	[SerializeField] private Button m_btnMainMenu;
	[SerializeField] private ColorPlane m_fade;

	public static void DoShow()
	{
		App.LoadScreen("ingame_menu");
	}

	public override void Awake()
	{
		base.Awake();
		m_fade.CoverScreen(0f, 0.5f);
	}

	public override void Start()
	{
		base.Start();
		m_btnResume.onMouseClick += a => m_screenStack.Pop(this);
		m_btnMainMenu.onMouseClick += a => App.LoadLevel("main_menu");
	}
}
