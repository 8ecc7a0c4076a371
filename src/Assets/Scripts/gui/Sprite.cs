/*
 * Draws a frame of a texture sheet, plays frame animations and answers whether a point lies on it.
 * DoUpdate advances one clock used both by a one-shot run, started by PlayAnimation and ended with
 * its onFinish, and by looping autoplay. Contains maps a screen point into the frame's pixels,
 * undoing position, rotation, scale and centering, and then checks the optional hit mask;
 * MouseResponder.Pick relies on it to find the responder under the pointer.
 */
using UnityEngine;

/// <summary>
/// A picture on a quad: a sheet of frames (cols x rows) of its texture, played at FPS
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class Sprite : MouseResponder
{
	[SerializeField] private Texture m_texture;
	[SerializeField] private TextAsset m_hitTestMap;
	[SerializeField] private bool m_centered;
	[SerializeField] private int m_frame;
	[SerializeField] private int m_framesCount = 1;
	[SerializeField] private int m_colsCount = 1;
	[SerializeField] private int m_rowsCount = 1;
	[SerializeField] private float m_FPS = 24f;
	[SerializeField] private ChangeType m_autoPlayType;

	/// <summary>
	/// Set only while a PlayAnimation run lasts; DoUpdate clears it on the last frame.
	/// </summary>
	private SpriteAnimation m_animation;
	/// <summary>
	/// Seconds since the last PlayAnimation, or since creation when there was none.
	/// </summary>
	private float m_animationTime;

	/// <summary>
	/// A new object of exactly that name, shown and taking the mouse
	/// </summary>
	public static Sprite Create(string name, Shader shader, Texture2D texture)
	{
		Sprite sprite = new GameObject(name).AddComponent<Sprite>();
		sprite.material.shader = shader;
		sprite.texture = texture;
		return sprite;
	}

	public Texture texture
	{
		get { return m_texture; }
		set { m_texture = value; }
	}

	/// <summary>
	/// Mask of the pixels that take the mouse: a byte a pixel of a frame, rows from the bottom, 0 for none
	/// </summary>
	public TextAsset hitTestMap
	{
		get { return m_hitTestMap; }
		set { m_hitTestMap = value; }
	}

	public Material material
	{
		get { return GetComponent<Renderer>().material; }
	}

	public int FixedRenderQueue
	{
		get { return material.renderQueue; }
		set { material.renderQueue = value; }
	}

	public bool visible
	{
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	public int frame
	{
		get { return m_frame; }
		set { m_frame = value; }
	}

	public int framesCount
	{
		get { return m_framesCount; }
		set { m_framesCount = value; }
	}

	public int colsCount
	{
		get { return m_colsCount; }
		set { m_colsCount = value; }
	}

	public int rowsCount
	{
		get { return m_rowsCount; }
		set { m_rowsCount = value; }
	}

	public float FPS
	{
		get { return m_FPS; }
		set { m_FPS = value; }
	}

	public ChangeType autoPlayType
	{
		get { return m_autoPlayType; }
		set { m_autoPlayType = value; }
	}

	/// <summary>
	/// Size of a frame in pixels
	/// </summary>
	public float width
	{
		// For example, a 512-pixel-wide texture in 4 columns gives frames 128 wide.
		get { return m_texture == null ? 0f : m_texture.width / (float)m_colsCount; }
	}

	public float height
	{
		get { return m_texture == null ? 0f : m_texture.height / (float)m_rowsCount; }
	}

	public Vector2 scale
	{
		get { return transform.localScale; }
		set { transform.localScale = new Vector3(value.x, value.y, transform.localScale.z); }
	}

	public Vector2 pos
	{
		get { return transform.position; }
		set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
	}

	/// <summary>
	/// Makes the position the middle of the picture
	/// </summary>
	public void HotSpotToCenter()
	{
		m_centered = true;
	}

	public Sprite Clone()
	{
		return (UnityEngine.Object.Instantiate(gameObject) as GameObject).GetComponent<Sprite>();
	}

	public void FadeOut()
	{
		RunAction(Actions.FadeOut.Create(0.3f));
	}

	public SpriteAnimation PlayAnimation(ChangeType type)
	{
		// Restarting the clock at frame 0 replays from the start; the caller hangs its onFinish on
		// the returned object.
		m_animation = new SpriteAnimation();
		m_animationTime = 0f;
		m_frame = 0;
		return m_animation;
	}

	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);
		m_animationTime += timeDelta;
		// Frames elapsed so far, for example 0.5 s at 24 FPS gives 12.
		int played = (int)(m_animationTime * m_FPS);
		if (m_animation != null)
		{
			// Clamped so a run stops on the last frame: with 10 frames, 12 played shows frame 9
			// and finishes.
			m_frame = Mathf.Min(played, m_framesCount - 1);
			if (m_frame == m_framesCount - 1)
			{
				SpriteAnimation finished = m_animation;
				// Cleared before the handler runs, so a handler that calls PlayAnimation keeps its
				// new run.
				m_animation = null;
				if (finished.onFinish != null)
				{
					finished.onFinish();
				}
			}
		}
		else if (m_autoPlayType != ChangeType.None)
		{
			// Autoplay loops: 12 played over 10 frames shows frame 2.
			m_frame = played % m_framesCount;
		}
	}

	public override bool Contains(Vector2 point)
	{
		Vector3 scale3 = transform.localScale;
		// A zero scale would make the division below infinite.
		if (m_texture == null || scale3.x * scale3.y == 0f)
		{
			return false;
		}
		// Turning the offset back by the object's z rotation and dividing by its scale gives
		// pixels of the frame; centering shifts the origin from the middle to the corner.
		float angle = -transform.eulerAngles.z * Mathf.Deg2Rad;
		float dx = point.x - transform.position.x;
		float dy = point.y - transform.position.y;
		float x = (dx * Mathf.Cos(angle) - dy * Mathf.Sin(angle)) / scale3.x + (m_centered ? width / 2f : 0f);
		float y = (dx * Mathf.Sin(angle) + dy * Mathf.Cos(angle)) / scale3.y + (m_centered ? height / 2f : 0f);
		if (x < 0f || y < 0f || x >= width || y >= height)
		{
			return false;
		}
		// The mask holds one byte per pixel, row after row: x 5.7, y 2.3 and width 128 read byte 2
		// * 128 + 5 = 261.
		return m_hitTestMap == null || m_hitTestMap.bytes[(int)y * (int)width + (int)x] != 0;
	}
}
