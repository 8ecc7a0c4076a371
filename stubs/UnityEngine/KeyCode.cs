// Stand-in for Unity's UnityEngine.KeyCode: the keys that the player can press.
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		KeypadEnter = 271,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow
	}
}
