// Stand-in for Unity's UnityEngine.Texture2D: RGBA pixels, rows from the bottom up; PNG and JPG are
// decoded with StbImageSharp. SetPixels takes effect on Apply, as an upload to the graphics card would.
using StbImageSharp;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		Color[] m_pixels;
		Color[] m_pending;

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
			m_pixels = new Color[width * height];
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			var block = new Color[blockWidth * blockHeight];
			for (int row = 0; row < blockHeight; row++)
			{
				System.Array.Copy(m_pixels, (y + row) * m_width + x, block, row * blockWidth, blockWidth);
			}
			return block;
		}

		public void SetPixels(Color[] colors)
		{
			m_pending = colors;
		}

		public void Apply()
		{
			if (m_pending != null)
			{
				m_pixels = m_pending;
				m_pending = null;
			}
		}

		public bool LoadImage(byte[] data)
		{
			ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			m_width = image.Width;
			m_height = image.Height;
			m_pixels = new Color[m_width * m_height];
			for (int i = 0; i < m_pixels.Length; i++)
			{
				int source = ((m_height - 1 - i / m_width) * m_width + i % m_width) * 4;
				m_pixels[i] = new Color32(image.Data[source], image.Data[source + 1], image.Data[source + 2], image.Data[source + 3]);
			}
			return true;
		}
	}
}
