// Stand-in for Unity's UnityEngine.AudioSource: there is no sound card; playing a clip prints the
// source, the clip and its volume.
using System;

namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		float m_startTime = float.NegativeInfinity;

		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		public bool isPlaying
		{
			get { return clip != null && (loop ? m_startTime > float.NegativeInfinity : Time.time - m_startTime < clip.length); }
		}

		public void Play()
		{
			if (clip != null)
			{
				m_startTime = Time.time;
				Print(clip, volume);
			}
		}

		public void Stop()
		{
			m_startTime = float.NegativeInfinity;
		}

		public void PlayOneShot(AudioClip oneShot, float volumeScale)
		{
			Print(oneShot, volume * volumeScale);
		}

		void Print(AudioClip played, float playedVolume)
		{
			Console.WriteLine("~ " + name + ": " + played.name + " (volume " + playedVolume.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) + ")");
		}
	}
}
