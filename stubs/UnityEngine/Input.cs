// Stand-in for Unity's UnityEngine.Input, fed by the player: the mouse (in screen pixels, origin
// bottom-left), its buttons, keys and the characters typed in the current frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static Vector3 s_mousePosition;
		static readonly bool[] s_buttons = new bool[3];
		static readonly bool[] s_buttonsDown = new bool[3];
		static readonly bool[] s_buttonsUp = new bool[3];
		static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();
		static string s_inputString = string.Empty;

		public static Vector3 mousePosition
		{
			get { return s_mousePosition; }
			set { s_mousePosition = value; }
		}

		public static string inputString
		{
			get { return s_inputString; }
		}

		public static bool GetMouseButton(int button)
		{
			return s_buttons[button];
		}

		public static bool GetMouseButtonDown(int button)
		{
			return s_buttonsDown[button];
		}

		public static bool GetMouseButtonUp(int button)
		{
			return s_buttonsUp[button];
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_keysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return s_keysUp.Contains(key);
		}

		// The player presses or releases a mouse button.
		public static void SetMouseButton(int button, bool pressed)
		{
			if (s_buttons[button] != pressed)
			{
				(pressed ? s_buttonsDown : s_buttonsUp)[button] = true;
			}
			s_buttons[button] = pressed;
		}

		// The player presses or releases a key.
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed ? s_keys.Add(key) : s_keys.Remove(key))
			{
				(pressed ? s_keysDown : s_keysUp).Add(key);
			}
		}

		// The player types characters.
		public static void Type(string text)
		{
			s_inputString += text;
		}

		internal static void EndFrame()
		{
			for (int i = 0; i < s_buttonsDown.Length; i++)
			{
				s_buttonsDown[i] = s_buttonsUp[i] = false;
			}
			s_keysDown.Clear();
			s_keysUp.Clear();
			s_inputString = string.Empty;
		}

		internal static void Reset()
		{
			EndFrame();
			s_keys.Clear();
			for (int i = 0; i < s_buttons.Length; i++)
			{
				s_buttons[i] = false;
			}
			s_mousePosition = Vector3.zero;
		}
	}
}
