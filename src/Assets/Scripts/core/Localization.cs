using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's strings: one table a section, Resources/localization/&lt;section&gt;
/// </summary>
public static class Localization
{
	private const string c_defaultSection = "common";
	private static readonly Dictionary<string, StringTable> s_sections = new Dictionary<string, StringTable>();

	/// <summary>
	/// The string of the key; a key with no string is given back as it is
	/// </summary>
	public static string GetString(string key, string section = c_defaultSection)
	{
		StringTable table;
		if (!s_sections.TryGetValue(section, out table))
		{
			table = new StringTable();
			TextAsset asset = Resources.Load<TextAsset>("localization/" + section);
			if (asset != null)
			{
				table.Parse(asset.text);
			}
			s_sections[section] = table;
		}
		return table[key] ?? key;
	}
}
