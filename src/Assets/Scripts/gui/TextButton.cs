using UnityEngine;

/// <summary>
/// A button with a text label
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class TextButton : Button
{
}
