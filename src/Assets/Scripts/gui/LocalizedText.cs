using UnityEngine;

/// <summary>
/// A text of a screen
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class LocalizedText : GameElement
{
	public string Text
	{
		get { return GetComponent<TextMesh>().text; }
		set { GetComponent<TextMesh>().text = value; }
	}
}
