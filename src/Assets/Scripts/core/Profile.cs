/*
 * Holds a player's name, last level, options and game state values, and writes them to or reads
 * them from one XML file. Save writes the name and level as attributes of the root, every public
 * field of ProfileOptions as an attribute of an options element, and each state value as a value
 * element with its key and type name. Load reverses this with reflection and Convert, so only
 * values whose type lives in the System namespace, such as Int32 or String, come back. Apply then
 * pushes the options into the audio system and the app.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

/// <summary>
/// A player: name, options, the level played and the game state, kept in one XML file
/// </summary>
public class Profile
{
	public readonly string name;
	public string lastLevel = "1";
	public readonly ProfileOptions options = new ProfileOptions();
	internal readonly Dictionary<string, object> state = new Dictionary<string, object>();
	private readonly string m_path;

	internal Profile(string name, string path)
	{
		this.name = name;
		m_path = path;
	}

	internal string path
	{
		get { return m_path; }
	}

	/// <summary>
	/// Sets the player's options in force: volumes, full screen and cursor
	/// </summary>
	public void Apply()
	{
		AudioSystem.MusicVolume = options.musicVolume;
		AudioSystem.SoundVolume = options.soundVolume;
		AudioSystem.InternoiseVolume = options.interNoiseVolume;
		AudioSystem.VoiceVolume = options.voiceVolume;
		App.SetFullscreen(options.fullScreen);
		// The system cursor is shown only when the custom cursor is off.
		App.useSystemCursor = !options.customCursor;
	}

	public void Save()
	{
		var doc = new XmlDocument();
		XmlElement root = doc.CreateElement("profile");
		root.SetAttribute("name", name);
		root.SetAttribute("lastLevel", lastLevel);
		XmlElement optionsElement = doc.CreateElement("options");
		foreach (FieldInfo field in typeof(ProfileOptions).GetFields())
		{
			// The invariant culture keeps numbers the same on every machine: 0.5 is written as
			// 0.5, never 0,5, and Load parses it back the same way.
			optionsElement.SetAttribute(field.Name, Convert.ToString(field.GetValue(options), CultureInfo.InvariantCulture));
		}
		root.AppendChild(optionsElement);
		foreach (KeyValuePair<string, object> pair in state)
		{
			XmlElement value = doc.CreateElement("value");
			value.SetAttribute("key", pair.Key);
			// Only the short type name is kept, for example Boolean for true, which Load turns
			// back into System.Boolean.
			value.SetAttribute("type", pair.Value.GetType().Name);
			value.InnerText = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
			root.AppendChild(value);
		}
		doc.AppendChild(root);
		doc.Save(m_path);
	}

	/// <summary>
	/// Reads a profile file; a file that cannot be read throws
	/// </summary>
	internal static Profile Load(string path)
	{
		var doc = new XmlDocument();
		doc.Load(path);
		XmlElement root = doc.DocumentElement;
		var profile = new Profile(root.GetAttribute("name"), path);
		// A root with no name attribute is rejected here instead of producing a nameless profile.
		if (profile.name.Length == 0)
		{
			throw new FormatException("no profile name in " + path);
		}
		profile.lastLevel = root.GetAttribute("lastLevel");
		foreach (XmlElement element in root.ChildNodes)
		{
			if (element.Name == "options")
			{
				foreach (XmlAttribute attribute in element.Attributes)
				{
					// Each attribute name must match a public field of ProfileOptions, and
					// Convert.ChangeType turns the text into that field's type.
					FieldInfo field = typeof(ProfileOptions).GetField(attribute.Name);
					field.SetValue(profile.options, Convert.ChangeType(attribute.Value, field.FieldType, CultureInfo.InvariantCulture));
				}
			}
			else
			{
				// The second argument makes GetType throw when the name is not found under System,
				// so a value of any other type makes the whole load fail.
				Type type = Type.GetType("System." + element.GetAttribute("type"), true);
				profile.state[element.GetAttribute("key")] = Convert.ChangeType(element.InnerText, type, CultureInfo.InvariantCulture);
			}
		}
		return profile;
	}
}
