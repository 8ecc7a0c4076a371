using UnityEngine;

/// <summary>
/// Hints of a touch screen
/// </summary>
public static class TouchScreenHint
{
	/// <summary>
	/// Shows the hint circle over the zone, to lead the player there
	/// </summary>
	public static void ShowNavigationCursor(ActiveZone zone)
	{
		if (IngamePanel.instance != null)
		{
			IngamePanel.instance.ShowHintCircleOnObject(zone.gameObject, Vector3.zero);
		}
	}
}
