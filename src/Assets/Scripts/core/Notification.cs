/// <summary>
/// A posted notification
/// </summary>
public class Notification
{
	public readonly string name;
	public readonly object sender;

	public Notification(string name, object sender)
	{
		this.name = name;
		this.sender = sender;
	}
}
