using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The players, kept in Application.persistentDataPath/profiles: one file a player and the name of the current one
/// </summary>
public static class Profiles
{
	private static readonly List<Profile> s_profiles = new List<Profile>();
	private static readonly List<string> s_corruptProfiles = new List<string>();
	private static Profile s_current;
	private static string s_folder;

	/// <summary>
	/// Reads the profiles when the data folder is new to it
	/// </summary>
	private static void EnsureLoaded()
	{
		string path = Path.Combine(Application.persistentDataPath, "profiles");
		if (path != s_folder)
		{
			Load(path);
		}
	}

	private static void Load(string path)
	{
		s_folder = path;
		s_profiles.Clear();
		s_corruptProfiles.Clear();
		s_current = null;
		Directory.CreateDirectory(path);
		string[] files = Directory.GetFiles(path, "*.xml");
		Array.Sort(files, StringComparer.Ordinal);
		foreach (string file in files)
		{
			try
			{
				s_profiles.Add(Profile.Load(file));
			}
			catch (Exception e)
			{
				Debug.LogWarning("profile " + file + " cannot be read: " + e.Message);
				s_corruptProfiles.Add(Path.GetFileName(file));
			}
		}
		string currentFile = Path.Combine(path, "current.txt");
		if (File.Exists(currentFile))
		{
			s_current = s_profiles.Find(p => p.name == File.ReadAllText(currentFile));
		}
	}

	public static Profile current
	{
		get
		{
			EnsureLoaded();
			return s_current;
		}
	}

	/// <summary>
	/// File names of the profiles that could not be read
	/// </summary>
	public static List<string> corruptProfiles
	{
		get
		{
			EnsureLoaded();
			return s_corruptProfiles;
		}
	}

	public static IEnumerable<string> GetProfileNames()
	{
		EnsureLoaded();
		return s_profiles.ConvertAll(p => p.name).ToArray();
	}

	/// <summary>
	/// Adds a player unless one of that name exists
	/// </summary>
	public static void AddProfile(string name, bool setCurrent)
	{
		EnsureLoaded();
		Profile profile = s_profiles.Find(p => p.name == name);
		if (profile == null)
		{
			profile = new Profile(name, Path.Combine(s_folder, name + ".xml"));
			s_profiles.Add(profile);
		}
		if (setCurrent)
		{
			s_current = profile;
		}
	}

	public static void Remove(string name)
	{
		EnsureLoaded();
		Profile profile = s_profiles.Find(p => p.name == name);
		if (profile != null)
		{
			s_profiles.Remove(profile);
			File.Delete(profile.path);
			if (s_current == profile)
			{
				s_current = null;
			}
		}
	}

	public static void SetCurrent(string name)
	{
		EnsureLoaded();
		s_current = s_profiles.Find(p => p.name == name);
	}

	public static void ApplyCurrent()
	{
		if (current != null)
		{
			current.Apply();
		}
	}

	public static void Save()
	{
		EnsureLoaded();
		foreach (Profile profile in s_profiles)
		{
			profile.Save();
		}
		File.WriteAllText(Path.Combine(s_folder, "current.txt"), s_current != null ? s_current.name : string.Empty);
	}
}
