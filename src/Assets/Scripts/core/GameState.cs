using System.Collections.Generic;

/// <summary>
/// Progress of the current player: values by key, each keeping its type, saved with the player at every change
/// </summary>
public static class GameState
{
	private static readonly Dictionary<string, object> s_withoutProfile = new Dictionary<string, object>();

	private static Dictionary<string, object> values
	{
		get { return Profiles.current != null ? Profiles.current.state : s_withoutProfile; }
	}

	public static bool Has(string key)
	{
		return values.ContainsKey(key);
	}

	public static object Get(string key, object defaultValue = null)
	{
		object value;
		return values.TryGetValue(key, out value) ? value : defaultValue;
	}

	/// <summary>
	/// Stores the value; with none the key is a flag, set to true
	/// </summary>
	public static void Set(string key, object value = null)
	{
		values[key] = value ?? true;
		Changed();
	}

	/// <summary>
	/// Sets the key if it is not set yet; true if it did
	/// </summary>
	public static bool SetIfNot(string key, object value = null)
	{
		if (Has(key))
		{
			return false;
		}
		Set(key, value);
		return true;
	}

	public static void Remove(string key)
	{
		values.Remove(key);
		Changed();
	}

	private static void Changed()
	{
		if (Profiles.current != null)
		{
			Profiles.current.Save();
		}
	}
}
