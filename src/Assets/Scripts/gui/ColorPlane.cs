using UnityEngine;

/// <summary>
/// A plane of one colour, such as the fade behind a dialog
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class ColorPlane : MouseResponder
{
	[SerializeField] private Vector2 m_size;

	/// <summary>
	/// Spreads the plane over the whole screen, at the depth z of its screen
	/// </summary>
	public void CoverScreen(float z, float alpha)
	{
		m_size = new Vector2(App.ScreenWidth, App.ScreenHeight);
		transform.localPosition = new Vector3(0f, 0f, z);
		opacity = alpha;
	}

	public override bool Contains(Vector2 point)
	{
		Vector3 p = transform.position;
		return point.x >= p.x && point.y >= p.y && point.x < p.x + m_size.x && point.y < p.y + m_size.y;
	}
}
