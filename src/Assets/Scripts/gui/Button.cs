using System;

/// <summary>
/// A button: clicked when enabled; a disabled one raises onDisabledClick
/// </summary>
public class Button : MouseResponder
{
	public Action<MouseResponder> onDisabledClick;
}
