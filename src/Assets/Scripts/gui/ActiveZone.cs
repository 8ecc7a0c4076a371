using UnityEngine;

/// <summary>
/// A zone of a scene that leads somewhere when clicked
/// </summary>
public class ActiveZone : MouseResponder
{
	public Vector2 globalPos
	{
		get { return transform.position; }
	}

	public float x
	{
		get { return transform.localPosition.x; }
	}

	public float y
	{
		get { return transform.localPosition.y; }
	}

	public void MoveTo(Vector2 pos, float time)
	{
		var target = new Vector3(pos.x, pos.y, transform.localPosition.z);
		if (time > 0f)
		{
			RunAction(Actions.LocalMoveTo.Create(time, target));
		}
		else
		{
			transform.localPosition = target;
		}
	}
}
