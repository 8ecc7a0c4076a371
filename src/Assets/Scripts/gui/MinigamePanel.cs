/// <summary>
/// The panel of a minigame, with the cooldown of its skip
/// </summary>
public class MinigamePanel : GenericPanel<MinigamePanel>
{
	public static float skipCooldown;
}
