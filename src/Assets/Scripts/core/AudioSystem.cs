using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Music (Resources/music) and sounds (Resources/sounds) with their volumes; a playlist goes on
/// with a random track of it when the music ends
/// </summary>
public static class AudioSystem
{
	private static AudioSource s_music;
	private static AudioSource s_sounds;
	private static List<string> s_playlist;
	private static float s_musicVolume = 1f;
	private static float s_soundVolume = 1f;

	public static float InternoiseVolume { get; set; }
	public static float VoiceVolume { get; set; }

	public static float MusicVolume
	{
		get { return s_musicVolume; }
		set
		{
			s_musicVolume = value;
			Source(ref s_music, "music").volume = value;
		}
	}

	public static float SoundVolume
	{
		get { return s_soundVolume; }
		set
		{
			s_soundVolume = value;
			Source(ref s_sounds, "sounds").volume = value;
		}
	}

	private static AudioSource Source(ref AudioSource source, string name)
	{
		if (source == null)
		{
			var go = new GameObject(name);
			UnityEngine.Object.DontDestroyOnLoad(go);
			source = go.AddComponent<AudioSource>();
		}
		return source;
	}

	/// <summary>
	/// Plays the track, unless it is playing already
	/// </summary>
	public static void PlayMusic(string name, List<string> playlist = null)
	{
		AudioSource music = Source(ref s_music, "music");
		AudioClip clip = Resources.Load<AudioClip>("music/" + name);
		s_playlist = playlist;
		music.loop = playlist == null;
		if (music.clip != clip || !music.isPlaying)
		{
			music.clip = clip;
			music.volume = s_musicVolume;
			music.Play();
		}
	}

	public static void StopMusic()
	{
		s_playlist = null;
		Source(ref s_music, "music").Stop();
	}

	/// <summary>
	/// Plays a sound; with stopPrevious the sound playing before it stops
	/// </summary>
	public static void PlaySound(string name, bool stopPrevious = true)
	{
		AudioSource sounds = Source(ref s_sounds, "sounds");
		AudioClip clip = Resources.Load<AudioClip>("sounds/" + name);
		sounds.volume = s_soundVolume;
		if (stopPrevious)
		{
			sounds.clip = clip;
			sounds.Play();
		}
		else if (clip != null)
		{
			sounds.PlayOneShot(clip, 1f);
		}
	}

	internal static void Update()
	{
		if (s_playlist != null && s_playlist.Count > 0 && !Source(ref s_music, "music").isPlaying)
		{
			PlayMusic(s_playlist[UnityEngine.Random.Range(0, s_playlist.Count)], s_playlist);
		}
	}
}
