// Stand-in for Unity's UnityEngine.AudioClip: a WAV file under Resources; its length is read from its header.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		readonly float m_length;

		public AudioClip(byte[] wav)
		{
			int byteRate = BitConverter.ToInt32(wav, 28);
			for (int chunk = 12; chunk + 8 <= wav.Length; chunk += 8 + BitConverter.ToInt32(wav, chunk + 4))
			{
				if (wav[chunk] == 'd' && wav[chunk + 1] == 'a' && wav[chunk + 2] == 't' && wav[chunk + 3] == 'a')
				{
					m_length = BitConverter.ToInt32(wav, chunk + 4) / (float)byteRate;
				}
			}
		}

		public float length
		{
			get { return m_length; }
		}
	}
}
