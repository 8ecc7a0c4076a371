using System;
using UnityEngine;

/// <summary>
/// A sound of its own on an object, with its volume scaled by the getter's
/// </summary>
public class AudioItem
{
	private readonly AudioSource m_source;
	private readonly Func<float> m_volumeGetter;

	public float volume = 1f;

	private AudioItem(AudioSource source, Func<float> volumeGetter)
	{
		m_source = source;
		m_volumeGetter = volumeGetter;
	}

	public static AudioItem Create(string resourcePath, GameObject owner, Func<float> volumeGetter)
	{
		var item = new AudioItem(owner.AddComponent<AudioSource>(), volumeGetter);
		item.m_source.clip = Resources.Load<AudioClip>(resourcePath);
		return item;
	}

	/// <summary>
	/// Plays the sound, or lets it go on if it is playing
	/// </summary>
	public void Continue()
	{
		m_source.volume = volume * m_volumeGetter();
		if (!m_source.isPlaying)
		{
			m_source.Play();
		}
	}
}
