/// <summary>
/// A panel of which a scene holds one, reached through its type
/// </summary>
public class GenericPanel<T> : GameElement where T : GenericPanel<T>
{
	private static T s_instance;

	private void Awake()
	{
		s_instance = (T)this;
	}

	public static bool visible
	{
		get { return s_instance != null && s_instance.gameObject.activeSelf; }
	}

	/// <summary>
	/// Hides the panel; false when none is shown
	/// </summary>
	public static new bool Hide()
	{
		if (!visible)
		{
			return false;
		}
		s_instance.gameObject.SetActive(false);
		return true;
	}
}
