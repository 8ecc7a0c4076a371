using System;
using UnityEngine;

/// <summary>
/// The application: build settings, the screen stack, loading of screens and levels, and the per-frame input
/// </summary>
public static class App
{
	public enum Publisher
	{
		Shaman,
		Dordero
	}

	public static readonly Publisher PUBLISHER = Publisher.Dordero;
	public static readonly bool COLLECTORS_EDITION = false;
	public static readonly bool DEMO = true;
	public static readonly bool CHEATS_ENABLED = false;

	/// <summary>
	/// Size of the virtual screen: world units are its pixels, origin bottom-left
	/// </summary>
	public const int ScreenWidth = 1920;
	public const int ScreenHeight = 1080;

	public static readonly ScreenStack screenStack = new ScreenStack();

	public static bool isPhone
	{
		get { return Application.isMobilePlatform; }
	}

	public static bool useSystemCursor
	{
		get { return UnityEngine.Cursor.visible; }
		set { UnityEngine.Cursor.visible = value; }
	}

	/// <summary>
	/// Opens a screen over the current one
	/// </summary>
	public static void LoadScreen(string name)
	{
		Application.LoadLevelAdditive(GetLevelName(name));
	}

	/// <summary>
	/// Replaces all that is shown, but for what is kept across loads (the in-game panel)
	/// </summary>
	public static void LoadLevel(string name)
	{
		Application.LoadLevel(GetLevelName(name));
	}

	public static string GetLevelName(string shortName)
	{
		string path;
		return Levels.List().TryGetValue(shortName, out path) ? path : shortName;
	}

	public static void SetFullscreen(bool fullScreen)
	{
		UnityEngine.Screen.fullScreen = fullScreen;
	}

	/// <summary>
	/// Starts the game at the level, with the in-game panel
	/// </summary>
	public static void StartPlaying(int level)
	{
		if (IngamePanel.instance == null)
		{
			Application.LoadLevelAdditive(GetLevelName("ingame_panel"));
		}
		LevelController.StartLevel(level);
	}

	/// <summary>
	/// After a press: onDrag every frame while the button is held, onRelease once it is let go
	/// </summary>
	public static void TrackMouse(Action<Vector2> onDrag, Action<Vector2> onRelease)
	{
		MouseResponder.Track(onDrag, onRelease);
	}

	/// <summary>
	/// Once a frame, from the top screen
	/// </summary>
	internal static void Update()
	{
		MouseResponder.ProcessMouse();
		AudioSystem.Update();
	}

	/// <summary>
	/// The pause screen stands in front of all while the game has no focus
	/// </summary>
	internal static void Pause(bool pause)
	{
		if (pause && PauseScreen.instance == null)
		{
			LoadScreen("pause");
		}
		else if (!pause && PauseScreen.instance != null)
		{
			screenStack.Pop(PauseScreen.instance);
		}
	}
}
