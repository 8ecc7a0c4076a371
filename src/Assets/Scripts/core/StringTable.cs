using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Table of key=value lines, as in an .ini file: empty lines, comments (; or #) and [sections] are skipped
/// </summary>
public class StringTable
{
	private readonly Dictionary<string, string> m_values = new Dictionary<string, string>();
	private readonly List<string> m_keys = new List<string>();

	/// <summary>
	/// Keys in the order of the file
	/// </summary>
	public IEnumerable<string> keys
	{
		get { return m_keys; }
	}

	public string this[string key]
	{
		get
		{
			string value;
			return m_values.TryGetValue(key, out value) ? value : null;
		}
	}

	public void Load(string path)
	{
		Parse(File.ReadAllText(path));
	}

	/// <summary>
	/// Reads the lines of a table; "\n" in a value is a line break
	/// </summary>
	public void Parse(string text)
	{
		string[] lines = text.Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines[i].Trim();
			if (line.Length == 0 || line[0] == ';' || line[0] == '#' || line[0] == '[')
			{
				continue;
			}
			int separator = line.IndexOf('=');
			if (separator <= 0)
			{
				throw new FormatException("line " + (i + 1) + " is not key=value: " + line);
			}
			string key = line.Substring(0, separator).Trim();
			if (!m_values.ContainsKey(key))
			{
				m_keys.Add(key);
			}
			m_values[key] = line.Substring(separator + 1).Trim().Replace("\\n", "\n");
		}
	}
}
