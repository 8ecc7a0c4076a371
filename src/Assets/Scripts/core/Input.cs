using UnityEngine;

/// <summary>
/// Input of the framework: Unity's keys, and taps counted on the pointer
/// </summary>
public static class Input
{
	private const float c_tapInterval = 0.3f;
	private static int s_taps;
	private static float s_lastTapTime;

	public static bool GetKeyDown(KeyCode key)
	{
		return UnityEngine.Input.GetKeyDown(key);
	}

	public static bool GetKeyUp(KeyCode key)
	{
		return UnityEngine.Input.GetKeyUp(key);
	}

	/// <summary>
	/// True on the frame of the taps-th quick tap in a row; a mouse taps with one finger
	/// </summary>
	public static bool MultiTap(int taps, int fingers)
	{
		if (fingers != 1 || !UnityEngine.Input.GetMouseButtonDown(0))
		{
			return false;
		}
		s_taps = UnityEngine.Time.time - s_lastTapTime <= c_tapInterval ? s_taps + 1 : 1;
		s_lastTapTime = UnityEngine.Time.time;
		return s_taps == taps;
	}
}
