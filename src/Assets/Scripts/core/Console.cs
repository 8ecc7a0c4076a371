/// <summary>
/// The developer console; this build has none to open
/// </summary>
public static class Console
{
	/// <summary>
	/// While true, IngamePanel ignores its cheat cooldown-reset keys.
	/// </summary>
	public static bool visible;
}
