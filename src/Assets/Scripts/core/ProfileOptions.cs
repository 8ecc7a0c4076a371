/// <summary>
/// Options of a player
/// </summary>
public class ProfileOptions
{
	/// <summary>
	/// -1: not chosen yet, 0: very casual (no time limit), 1: casual, 2: hard
	/// </summary>
	public int gameType = -1;
	public float musicVolume = 1f;
	public float soundVolume = 1f;
	public float interNoiseVolume = 1f;
	public float voiceVolume = 1f;
	public bool fullScreen;
	public bool customCursor = true;
	public float hintTime = 60f;
	public bool showHint = true;
}
