/*
 * Pause screen that shows the localized pause text and keeps a static reference to itself while
 * active. Awake sets instance and OnLeave clears it. Start moves the screen to z -6500, and the
 * text fades along with the screen.
 */
using UnityEngine;


public class PauseScreen : Screen
{
	[SerializeField] private TextMesh m_text;

    public static PauseScreen instance = null;

	public override void Awake()
	{
		base.Awake();
        instance = this;
	}
	
	public override void Start()
	{
		base.Start();
		m_text.text = Localization.GetString("APP_PAUSE", "common");
		this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, -6500);
	}

    public override void OnLeave()
    {
        base.OnLeave();
        instance=null;
    }
	
	public override void FadeIn(float to)
	{
		base.FadeIn(to);
        m_text.FadeInOldWay( to);
	}
	
	public override void FadeOut()
	{
		base.FadeOut();
        m_text.FadeOutOldWay();
	}
}
