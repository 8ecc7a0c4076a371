/// <summary>
/// How a sprite plays its frames
/// </summary>
public enum ChangeType
{
	/// <summary>
	/// The hint circle turns autoplay off with None, then plays StartToEnd from frame 0.
	/// </summary>
	None,
	StartToEnd
}
