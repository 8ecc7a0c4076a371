/// <summary>
/// A posted notification
/// </summary>
public class Notification
{
	public readonly object sender;

	public Notification(object sender)
	{
		this.sender = sender;
	}
}
