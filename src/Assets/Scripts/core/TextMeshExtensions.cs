using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Helpers of text meshes
/// </summary>
public static class TextMeshExtensions
{
	/// <summary>
	/// Width of a letter in virtual pixels
	/// </summary>
	private const float c_letterWidth = 20f;

	public static void FadeInOldWay(this TextMesh text, float to)
	{
		Color color = text.color;
		color.a = to;
		text.color = color;
	}

	public static void FadeOutOldWay(this TextMesh text)
	{
		text.FadeInOldWay(0f);
	}

	/// <summary>
	/// Breaks the text into lines no wider than width
	/// </summary>
	public static void AlignWords(this TextMesh text, float width)
	{
		int lineLength = Math.Max(1, (int)(width / c_letterWidth));
		var lines = new StringBuilder();
		int length = 0;
		foreach (string word in text.text.Replace('\n', ' ').Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
		{
			if (length > 0 && length + 1 + word.Length > lineLength)
			{
				lines.Append('\n');
				length = 0;
			}
			else if (length > 0)
			{
				lines.Append(' ');
				length++;
			}
			lines.Append(word);
			length += word.Length;
		}
		text.text = lines.ToString();
	}

	/// <summary>
	/// Makes an object showing the text (the string of that key of the section when localized), aligned to alignWidth when it is above zero
	/// </summary>
	public static TextMesh CreateTextMesh(this string text, string fontName, float size, bool localized, float alignWidth, string section)
	{
		TextMesh mesh = new GameObject(fontName).AddComponent<TextMesh>();
		mesh.characterSize = size;
		mesh.text = localized ? Localization.GetString(text, section) : text;
		if (alignWidth > 0f)
		{
			mesh.AlignWords(alignWidth);
		}
		return mesh;
	}
}
