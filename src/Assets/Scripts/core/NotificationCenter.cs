/*
 * Keeps handlers by notification name. Post builds one Notification carrying the sender and hands
 * it to each handler of that name, in the order they were added; a name with no observers does
 * nothing.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Notifications by name, to the observers of that name
/// </summary>
public static class NotificationCenter
{
	private static readonly Dictionary<string, List<Action<Notification>>> s_observers = new Dictionary<string, List<Action<Notification>>>();

	public static void AddObserver(string name, Action<Notification> handler)
	{
		if (!s_observers.ContainsKey(name))
		{
			s_observers[name] = new List<Action<Notification>>();
		}
		s_observers[name].Add(handler);
	}

	public static void Post(string name, object sender)
	{
		List<Action<Notification>> observers;
		if (s_observers.TryGetValue(name, out observers))
		{
			var notification = new Notification(sender);
			// Loops over a copy, so a handler may add observers while the post runs; those added
			// then only get later posts.
			foreach (Action<Notification> handler in observers.ToArray())
			{
				handler(notification);
			}
		}
	}

	public static void RemoveAllObserversByNotifiName(string name)
	{
		s_observers.Remove(name);
	}
}
