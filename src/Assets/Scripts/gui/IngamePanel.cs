/*
 * Runs the in-game HUD of a tile-matching game: scene-wired buttons, score and hint text, a star
 * progress bar and a sand-watch counter that adds level time. Awake stores the component in a
 * static instance, so the static helpers act on the last panel that woke and do nothing when none
 * exists. A hint spends a hint count, picks the pieces to point at with a different search per
 * level mode, and marks each one with a timed clone of a shared circle sprite. The sand-watch
 * count is kept in GameState and shown in the button's child TextMesh, and several methods read
 * that text back as the current count. Show and Hide move a child layer root on or off screen and
 * toggle input.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Debug = UnityEngine.Debug;

/// <summary>
/// Input comes from the MouseResponder click events wired in Awake, and per-frame work comes
/// through DoUpdate.
/// </summary>
public class IngamePanel : MouseResponder
{
	[SerializeField]
	public Button m_hintButton;
	[SerializeField]
	public Button m_skipButton;
	[SerializeField]
	public Button m_helpButton;
	[SerializeField]
	public Button m_returnButton;
	[SerializeField]
	public Sprite m_hintFill;
	[SerializeField]
	private Sprite m_hintCircle;
	[SerializeField]
	private Button m_menuButton;
	[SerializeField]
	private ColorPlane m_topFade;
	[SerializeField]
	private ColorPlane m_bottomFade;
	[SerializeField]
	public LocalizedText m_textCurrentScore;
	[SerializeField]
	public LocalizedText m_textTotalScore;
	[SerializeField]
	public LocalizedText m_textLevelNumber;
	[SerializeField]
	public LocalizedText m_textPairsLeft;
	[SerializeField]
	public LocalizedText m_textTimeLeft;
	[SerializeField]
	public LocalizedText m_textHintsCount;
	[SerializeField]
	public LocalizedText m_labelLevelScore; // "Score"
	[SerializeField]
	public LocalizedText m_labelTotalScore; // "Total"
	[SerializeField]
	public LocalizedText m_labelMathes;     // "Matches"
	[SerializeField]
	public Sprite m_restartArrow;
	[SerializeField]
	public GameContainer m_panel4;
	[SerializeField]
	public Sprite m_panel6;
	[SerializeField]
	public Sprite m_panel7;
	[SerializeField]
	public LocalizedText m_pointsText;
	[SerializeField]
	public LocalizedText m_comboText;
	[SerializeField]
	private GameObject m_layersParent;
	[SerializeField]
	public LocalizedText m_levelCompleteText;

	/// <summary>
	/// The sand-watch count shown to the player lives in this button's first child TextMesh, which
	/// GetSandWatchCount parses.
	/// </summary>
	[SerializeField]
	public Button m_sandWatch;
	[SerializeField]
	public Sprite progresLine;

	[SerializeField]
	public Sprite s_starOne;
	[SerializeField]
	public Sprite s_starTwo;
	[SerializeField]
	public Sprite s_starThree;

	[SerializeField]
	public LocalizedText t_chapter_labe;

	[SerializeField]
	public LocalizedText t_level_labe;

	[SerializeField]
	public LocalizedText t_chapterNumber_labe;

	[SerializeField]
	public LocalizedText t_time_plus;

	/// <summary>
	/// Raised only through OnShowHint.
	/// </summary>
	public event System.EventHandler<System.EventArgs> showHint;

	/// <summary>
	/// These score and count setters only write text; the numbers are not kept here.
	/// </summary>
	public int textCurrentScore { set { m_textCurrentScore.Text = value.ToString(); } }
	public int textTotalScore { set { m_textTotalScore.Text = value.ToString(); } }
	public string textLevelNumber { get { return m_textLevelNumber.Text; } set { m_textLevelNumber.Text = value; } }
	public int textPairsLeft { set { m_textPairsLeft.Text = value.ToString(); } }
	public string textTimeLeft { get { return m_textTimeLeft.Text; } set { m_textTimeLeft.Text = value; } }
	public int textHintsCount { set { m_textHintsCount.Text = value.ToString(); } }
	public Sprite hintCircle { get { return m_hintCircle; } }

	/// <summary>
	/// Assigned in Awake; every static method checks it for null before use.
	/// </summary>
	private static IngamePanel s_instance = null;
	public static IngamePanel instance { get { return s_instance; } }
	public Button btnMenu { get { return m_menuButton; } }
	public Button btnHint { get { return m_hintButton; } }
	private Vector2 m_hintTarget = Vector2.zero;
	/// <summary>
	/// Lowered by one for each piece moved during a Heap or staying-mode hint, and added to the
	/// target z so each moved piece gets a new z value.
	/// </summary>
	public int hintCountMinus;
	/// <summary>
	/// Changed by Show and Hide; DoUpdate updates the hint fill only while this is true.
	/// </summary>
	public bool m_visible;
	/// <summary>
	/// Loaded from the persisted "hint_cooldown" state in Awake, set to 3 by ValidateHintIfNeeded
	/// and cleared by the cheat key.
	/// </summary>
	private float m_hintCooldown;
	private const float s_hintVisibilityTime = 2f;
	private const float c_tipShownTime = 12f;
	public const string s_hintCooldownState = "hint_cooldown";
	/// <summary>
	/// Written by ProgresBarAction with the current level's three-star score.
	/// </summary>
	private static float needScore;
	/// <summary>
	/// Read once when the component is built; falls back to 0 when there is no current profile.
	/// </summary>
	private float m_hintCooldownTime = Profiles.current == null ? 0 : Profiles.current.options.hintTime;
	private bool scrollLeftCheck = true;

	private void Awake()
	{
		s_instance = this;
		m_visible = true;

		// Move panel from screen to keep it alive when dialogs closes
		transform.position = new Vector3(0.0f, 0.0f, -5000f);
		m_skipButton.Hide();

		// From here on Awake expects Profiles.current to be set.
		if (!Profiles.current.options.showHint) {
			m_hintButton.Hide ();
		}

		// Clicking the hint button while it is disabled only plays the no-hint sound.
		m_hintButton.onDisabledClick += a => {
			AudioSystem.PlaySound("common/no_hint");
		};

		m_hintButton.onMouseClick += OnHintButton;
		m_menuButton.onMouseClick += OnMenuButton;
		m_returnButton.onMouseClick += OnResetButton;
		m_skipButton.onMouseClick += OnSkipButton;
		m_helpButton.onMouseClick += OnHelpButton;
		m_sandWatch.onMouseClick += SandWatchFunc;

		m_hintCircle.FixedRenderQueue = 25000; // To get it to the top of the rendering queue
		m_hintCircle.Hide();

		// SetIfNot seeds 0 only when the key is absent, so a persisted cooldown carries over; the
		// cast expects a float to be stored under that key.
		GameState.SetIfNot(s_hintCooldownState, 0.0f);
		m_hintCooldown = (float)GameState.Get(s_hintCooldownState);

		UpdateHintFill(timeDelta: 0);

		NotificationCenter.AddObserver("ScreenStarted", ScreenStarted);

		ValidateStartState();
	}

	private void ScreenStarted(Notification notify)
	{
		Screen screen = notify.sender as Screen;
		if (screen != null)
		{
		}
	}

	private void Start()
	{
		SubstituteHDTextures.SubstituteIfHDDevice(this);
	}

	public void ValidateStartState()
	{
	}

	/// <summary>
	/// The hint fill updates only while no minigame panel is open and this panel is shown.
	/// </summary>
	public override void DoUpdate(float timeDelta)
	{
		if (MinigamePanel.visible == false && m_visible)
		{
			UpdateHintFill(timeDelta);
		}

		if (App.CHEATS_ENABLED)
		{
			// With cheats on, R or the multi-tap gesture clears the minigame skip cooldown when a
			// minigame is open, otherwise the hint cooldown; nothing happens while the console is
			// open.
			if (Input.GetKeyDown(KeyCode.R) || Input.MultiTap(4, 1))
			{
				if (!Console.visible)
				{
					if (MinigamePanel.visible)
					{
						MinigamePanel.skipCooldown = 0.0f;
					}
					else
					{
						m_hintCooldown = 0.0f;
					}
				}
			}
		}
	}	

	/// <summary>
	/// Setting the same value again is ignored; any other value moves the shared hint circle and is
	/// remembered.
	/// </summary>
	public Vector2 hintTarget
	{
		set 
		{ 
			if (m_hintTarget == value)
			{
				return;
			}
			
			m_hintCircle.pos = value; 
			m_hintTarget = value;
		}
		get
		{
			return m_hintTarget;
		}
	}

	protected virtual void OnShowHint(System.EventArgs e)
	{
		if (showHint != null)
		{
			showHint(this, e);
		}
	}

	/// <summary>
	/// A hint is taken only when the top of the screen stack is a Scene.
	/// </summary>
	private void OnHintButton(MouseResponder btn)
	{
		Debug.Log("hint button pressed");
		Screen screen = App.screenStack.Top();
		if (screen != null && screen is Scene)
		{
			Scene scene = screen as Scene;
			ActivateHint(scene);
		}
	}

	/// <summary>
	/// Pass freeHint = true to skip the count check and the decrement, as the help dialog does.
	/// When no hint is available and it is not free, only the no-hint sound plays.
	/// </summary>
	public void ActivateHint(Scene currentScene, bool freeHint = false)
	{
		Debug.Log("activating hint");

		if (LevelController.hintsCount > 0 || freeHint)
		{
			Debug.Log("levelmode is " + LevelController.levelMode);
			if(!freeHint)
			{
				LevelController.hintsCount--;

				// The stats counter that gets the used hint depends on the mode: Memory levels use
				// MemoryGenerator, all others HOGenerator.
				if (LevelController.levelMode != LevelController.LevelMode.Memory) {
					HOGenerator.stats.hintsUsed++;
				} else {
					MemoryGenerator.stats.hintsUsed++;
				}
			}
			AudioSystem.PlaySound("common/hint");

			if (s_instance != null)
			{
				s_instance.textHintsCount = LevelController.hintsCount;
			}

			if (currentScene != null)
			{
				var pieces = new List<GameObject>();
				var hintedPieces = new List<GameObject>();

				// looking for pairs
				foreach (GameObject obj in GameObject.FindGameObjectsWithTag("pair"))
				{
					pieces.Add(obj);
				}
				// looking for 3x
				foreach (GameObject obj in GameObject.FindGameObjectsWithTag("tripple"))
				{
					pieces.Add(obj);
				}

				// looking for halfs
				foreach (GameObject obj in GameObject.FindGameObjectsWithTag("part_0"))
				{
					pieces.Add(obj);
				}
				foreach (GameObject obj in GameObject.FindGameObjectsWithTag("part_1"))
				{
					pieces.Add(obj);
				}

				int zOffsetStep = HOGenerator.PAIRS_INTERVAL;
				// Default search over layer depths from the deepest down: with pairsTotal 5 it
				// tests 5·step−offset, 4·step−offset and so on down to step−offset. Pieces match
				// by exact equality of -z, so they must sit exactly on these depths. The first
				// layer with two or more pieces wins; a layer holding one piece is cleared and the
				// scan goes on.
				if (LevelController.levelMode != LevelController.LevelMode.Heap && LevelController.levelMode != LevelController.LevelMode.BigSmall && LevelController.levelMode != LevelController.LevelMode.Memory)
				{
					for (var zOffset = HOGenerator.pairsTotal * zOffsetStep - HOGenerator.PAIRS_Z_OFFSET; zOffset >= zOffsetStep - HOGenerator.PAIRS_Z_OFFSET; zOffset -= zOffsetStep)
					{
						var sameLayerFound = false;
						foreach (GameObject obj in pieces)
						{
							if (-obj.transform.position.z == zOffset)
							{
								hintedPieces.Add(obj);
								sameLayerFound = true;
							}
						}
						if (sameLayerFound && hintedPieces.Count > 1)
						{
							break;
						}
						else
						{
							hintedPieces.Clear();
						}
					}
				}
				else if (LevelController.levelMode == LevelController.LevelMode.Heap)
				{
					// Heap search runs over twice as many layers. The first piece found on the
					// deepest occupied layer is removed from the list and the foreach is broken
					// and restarted, because the list cannot change during enumeration. On the
					// next pass every remaining piece with the same name, on any layer, is added.
					for (var i = HOGenerator.pairsTotal * 2 * zOffsetStep - HOGenerator.PAIRS_Z_OFFSET; i >= zOffsetStep - HOGenerator.PAIRS_Z_OFFSET; i -= zOffsetStep)
					{
						Debug.Log("i = " + i);
						var sameLayerFound = false;
						var restartSearch = true;
						while (restartSearch)
						{
							restartSearch = false;
							foreach (GameObject obj in pieces)
							{
								if (!sameLayerFound)
								{
									if (-obj.transform.position.z == i)
									{
										Debug.Log("obj z" + obj.transform.position.z);
										hintedPieces.Add(obj);
										pieces.Remove(obj);
										sameLayerFound = true;
										restartSearch = true;
										break;
									}
								}
								else
								{
									if (obj.name == hintedPieces[0].name)
									{
										Debug.Log("adding obj " + obj.name);
										hintedPieces.Add(obj);
									}
								}
							}
						}
						if (sameLayerFound)
						{
							break;
						}
					}
				}
				else if (LevelController.levelMode == LevelController.LevelMode.BigSmall)
				{
					// BigSmall takes every piece on the first occupied layer. When that is a
					// single piece, its partner is the first other piece with the same name but a
					// different Sprite scale.
					for (var i = HOGenerator.pairsTotal * zOffsetStep - HOGenerator.PAIRS_Z_OFFSET; i >= zOffsetStep - HOGenerator.PAIRS_Z_OFFSET; i -= zOffsetStep)
					{
						Debug.Log("i = " + i);
						var sameLayerFound = false;
						foreach (GameObject obj in pieces)
						{
							if (-obj.transform.position.z == i)
							{
								Debug.Log("obj z" + obj.transform.position.z);
								hintedPieces.Add(obj);
								sameLayerFound = true;
							}
						}
						if (sameLayerFound)
						{
							break;
						}
					}
					if (hintedPieces.Count == 1)
					{
						foreach (GameObject obj in pieces)
						{
							if (obj.name == hintedPieces[0].name && obj.GetComponent<Sprite>().scale != hintedPieces[0].GetComponent<Sprite>().scale)
							{
								hintedPieces.Add(obj);
								break;
							}
						}
					}
				}
				else if (LevelController.levelMode == LevelController.LevelMode.Memory)
				{
					// Memory mode reads MemoryGenerator.gameCells, layers 2 down to 0. The first
					// unopened cell on a layer sets the pair ID, later cells on that layer with
					// that ID are added, and both loops stop as soon as two back images are
					// collected.
					Debug.Log("hint for memories");
					hintedPieces.Clear();

					for (var layerIndex = 2; layerIndex >=0; --layerIndex)
					{
						var sameLayerHidden = false;
						var sameLayerPairID = string.Empty;
						foreach (MemoryGenerator.Cell cell in MemoryGenerator.gameCells)
						{
							if( !sameLayerHidden )
							{
								if( cell.layer == layerIndex && !cell.isOpened )
								{
									hintedPieces.Add(cell.backImage.gameObject);
									sameLayerPairID = cell.pairID;
									sameLayerHidden = true;
								}
							}
							else
							{
								if (cell.layer == layerIndex && cell.pairID == sameLayerPairID)
								{
									hintedPieces.Add(cell.backImage.gameObject);
								}
							}
							if (hintedPieces.Count > 1)
							{
								break;
							}
						}
						if (hintedPieces.Count > 1)
						{
							break;
						}
					}
				}

				// Every selected piece gets a hint circle. In Heap mode or when pieces stay,
				// selected pieces are also slid over 0.3 s to fixed slots: two go to x 380 and
				// 1520 at y 570, a third to (1000, 875). Any other count is not moved.
				foreach (GameObject obj in hintedPieces)
				{
					if (LevelController.levelMode == LevelController.LevelMode.Heap ||HOGenerator.isStaying)
					{
						// This runs once per hinted piece and stops all coroutines on the current
						// scene before the pieces move.
						Scene.CurrentScene.StopAllCoroutines();
						hintCountMinus--;

						if (hintedPieces.Count() == 2)
						{
							if (obj == hintedPieces.First())
							{
								obj.GetComponent<Sprite>().RunAction(Actions.LocalMoveTo.Create(0.3f, new Vector3(380, 570, -1500 + hintCountMinus)));
							}
							else
							{
								obj.GetComponent<Sprite>().RunAction(Actions.LocalMoveTo.Create(0.3f, new Vector3(1520, 570, -1500 + hintCountMinus)));
							}
						}
						else if (hintedPieces.Count() == 3)
						{
							if (obj == hintedPieces[0])
							{
								obj.GetComponent<Sprite>().RunAction(Actions.LocalMoveTo.Create(0.3f, new Vector3(380, 570, -1500 + hintCountMinus)));
							}
							else if (obj == hintedPieces[1])
							{
								obj.GetComponent<Sprite>().RunAction(Actions.LocalMoveTo.Create(0.3f, new Vector3(1520, 570, -1500 + hintCountMinus)));
							}
							else if (obj == hintedPieces[2])
							{
								obj.GetComponent<Sprite>().RunAction(Actions.LocalMoveTo.Create(0.3f, new Vector3(1000, 875, -1500 + hintCountMinus)));
							}
						}
					}
					// The −5 local z is overridden: ShowHintCircleOnObject forces the clone's
					// world z to −700.
					ShowHintCircleOnObject(obj, new Vector3(0.0f, 0.0f, -5.0f));

				}
			}
		}
		else
		{
			AudioSystem.PlaySound("common/no_hint");
		}
	}

	/// <summary>
	/// Acts once per set flag. It clears "is_transition_hinted", sets a 3 s cooldown and points the
	/// cursor at the stored portal.
	/// </summary>
	private void ValidateHintIfNeeded(Vector2 hintPos)
	{
		if ((bool)GameState.Get("is_transition_hinted", false))
		{
			GameState.Set("is_transition_hinted", false);
			m_hintCooldown = 3.0f;
			ShowHintCursorOnPortals(hintPos);
		}
	}

	/// <summary>
	/// The stored portal ID is cleared once read, so the cursor shows once. A zone whose global y
	/// is 180 or less is shifted 7 left and up by 180 − y, for example y 150 moves up 30. It goes
	/// back after 3 s unless it has been destroyed by then.
	/// </summary>
	private void ShowHintCursorOnPortals(Vector2 position)
	{
		string id = (string)GameState.Get("is_portal_hinted", string.Empty);
		if (id != string.Empty)
		{
			GameState.Set("is_portal_hinted", string.Empty);
			var zone = App.screenStack.Top().GetObject<ActiveZone>(id);
			if (zone.globalPos.y <= 180)
			{
				var offset = 180-zone.globalPos.y;
				var old_pos = new Vector2(zone.x, zone.y);
				zone.MoveTo(new Vector2(zone.x-7, zone.y+offset), 0.0f);
				TouchScreenHint.ShowNavigationCursor(zone);
				AddTimer(3.0f, (timer) => {
					if (zone != null)
					{
						zone.MoveTo(old_pos, 0.0f);
					}
				});
			}
			else
				TouchScreenHint.ShowNavigationCursor(zone);
		}
	}

	/// <summary>
	/// Shows nothing when there is no instance. The clone is parented to obj so it follows the
	/// piece, restarts its animation from frame 0, fades out after 2 s, and 0.3 s later calls
	/// onFinish and is destroyed. The null checks cover a clone destroyed earlier along with its
	/// parent.
	/// </summary>
	public void ShowHintCircleOnObject(GameObject obj, Vector3 position, Action onFinish = null)
	{
		if (instance != null)
		{
			Sprite clone = instance.m_hintCircle.Clone();
			// The clone is put on the Default layer, whatever layer the original circle uses.
			clone.gameObject.layer = LayerMask.NameToLayer("Default");
			clone.transform.parent = obj.transform;
			clone.transform.localPosition = position;
			Vector3 clonePos = clone.transform.position;
			clonePos.z = -700f;
			clone.transform.position = clonePos;
			
			clone.visible = true;
			clone.ignoreMouse = true;
			clone.opacity = 1.0f;
			clone.autoPlayType = ChangeType.None;
			clone.frame = 0;
			clone.PlayAnimation(ChangeType.StartToEnd);

			AddTimer(s_hintVisibilityTime, (timer) => {
				if (clone != null) clone.FadeOut();

				AddTimer(0.3f, (t) => {

					if (onFinish != null)
						onFinish();

					if (clone != null)
						Destroy(clone.gameObject);
				});
			});
		}
	}

	private void UpdateHintFill(float timeDelta)
	{
	}

	public static void UpdateHintFillCrystals(int crystalsCount, int maxCount)
	{
		Debug.Log("updatefillcrystalls " + crystalsCount + "; " + maxCount);

		// The fill is the ratio of the two counts, for example 3 of 10 gives 0.3.
		float progress = crystalsCount / (float)maxCount;
		UpdateHintFillProgress(progress);
	}

	public static void UpdateHintFillProgress(float progress)
	{
		if (s_instance != null)
		{
			Debug.Log("progess = " + progress);
			// Frame = floor((frames − 1) · progress): with 11 frames, 0.3 shows frame 3 and 1.0
			// the last frame. Progress is not clamped here.
			s_instance.m_hintFill.frame = Mathf.FloorToInt((s_instance.m_hintFill.framesCount-1)* progress);
		}
	}

	/// <summary>
	/// Plays the ready sound only when an instance exists.
	/// </summary>
	public static void BlinkHintReady()
	{
		if (s_instance != null)
		{
			AudioSystem.PlaySound("common/hint_ready");
		}
	}

	public float hintCooldown
	{
		set { m_hintCooldown = value; }
		get { return m_hintCooldown; }
	}

	public float hintCooldownTime
	{
		set { m_hintCooldownTime = value; }
		get { return m_hintCooldownTime; }
	}
	
	public void HideHint()
	{
		m_hintCircle.Hide();
		UpdateHintFill(timeDelta: 0);
	}
	
	/// <summary>
	/// Fades the circle, then hides it 0.75 s later; Invoke finds HideHint by name, so a rename
	/// must change this string too.
	/// </summary>
	public void HideHintDynamically()
	{
		m_hintCircle.FadeOut();
		Invoke("HideHint", 0.75f);
	}
	
	public void HideHintIfNeeded()
	{
		if (m_hintCircle.visible)
		{
			HideHintDynamically();
		}
	}

	/// <summary>
	/// Any running local move is removed first so two moves don't compete; a time of zero or less
	/// sets the position at once.
	/// </summary>
	void MoveObject(GameElement obj, float time, Vector3 position)
	{
		if (obj != null)
		{
			obj.actionManager.RemoveAllActionByType<Actions.LocalMoveTo>();

			if (time > 0.0f)
			{
				obj.RunAction(Actions.LocalMoveTo.Create(time, position));
			}
			else
			{
				obj.transform.localPosition = position;
			}
		}
	}

	void MoveButtons(float time, Vector3 offset)
	{
		Scene.MoveArrowScroll(Scene.ZoneScrollType.Bottom, time, offset);
	}
	
	/// <summary>
	/// Disabling the component stops Unity's per-frame calls on it, and the layer root goes to
	/// (2000, 2000), off screen. Returns true only when the panel was shown before, so a repeat
	/// call returns false.
	/// </summary>
	public static bool Hide()
	{
		// Move the panel in offsreen immediatelly
		Debug.Log ("hide!");
		if (s_instance != null && s_instance.m_visible)
		{
			s_instance.enabled = false;
			s_instance.m_visible = false;

			s_instance.m_menuButton.ignoreMouse = true;
			
			s_instance.m_layersParent.transform.localPosition = new Vector3(2000, 2000, 0);
			return true;
		}
		return false;
	}

	/// <summary>
	/// The reverse of Hide: enables the component, takes mouse input again and puts the layer root
	/// back at the origin. Returns false when it was already shown.
	/// </summary>
	public static bool Show()
	{
		Debug.Log ("show!");
		if (s_instance != null && !s_instance.m_visible)
		{
			s_instance.enabled = true;

			s_instance.m_visible = true;

			s_instance.m_menuButton.ignoreMouse = false;
			
			s_instance.m_layersParent.transform.localPosition = new Vector3(0, 0, 0);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Changes nothing; returns true only when the panel is currently shown.
	/// </summary>
	public static bool HideDynamically()
	{
		if (s_instance != null && s_instance.m_visible)
		{
			return true;
		}
		return false;
	}
	

	/// <summary>
	/// Changes nothing; returns true only when the panel is currently hidden.
	/// </summary>
	public static bool ShowDynamically()
	{
		if (s_instance != null && !s_instance.m_visible)
		{
			return true;
		}
		return false;
	}

	public static void MovieFadeIn()
	{
		if (s_instance != null)
		{
		}
	}

	public static void MovieFadeOut()
	{
		if (s_instance != null)
		{
		}
	}
	
	/// <summary>
	/// Draws the screen rectangle in the editor scene view as a layout guide.
	/// </summary>
	private void OnDrawGizmos() 
	{
		Gizmos.color = Color.blue;	
		
		Gizmos.DrawLine(Vector2.zero, new Vector3(App.ScreenWidth, 0.0f));
		Gizmos.DrawLine(new Vector3(App.ScreenWidth, 0.0f), new Vector3(App.ScreenWidth, App.ScreenHeight));
		Gizmos.DrawLine(new Vector3(App.ScreenWidth, App.ScreenHeight), new Vector3(0.0f, App.ScreenHeight));
		Gizmos.DrawLine(new Vector3(0.0f, App.ScreenHeight), Vector2.zero);
	}

	/// <summary>
	/// Losing app focus freezes the panel, getting it back unfreezes it.
	/// </summary>
	private void OnApplicationFocus(bool focus)
	{
		if (!focus)
		{
			Freeze();
		}
		else
		{
			UnFreeze();
		}
	}

	public override void OnFreeze()
	{
		base.OnFreeze();
		
		// Freeze spreads to every MonoBehaviourEx in this object's hierarchy.
		var behaviours = GetComponentsInChildren<MonoBehaviourEx>();
		foreach (var b in behaviours)
		{
			b.Freeze();
		}
	}

	public override void OnUnFreeze()
	{
		base.OnUnFreeze();
		
		// Undoes OnFreeze for the same hierarchy.
		var behaviours = GetComponentsInChildren<MonoBehaviourEx>();
		foreach (var b in behaviours)
		{
			b.UnFreeze();
		}
	}

	private void OnStrategyGuideButton(MouseResponder sgButton)
	{
		App.LoadScreen("achievements_screen");
	}


	// MENU SCREEN BUTTONS


	private void OnMenuButton(MouseResponder btn)
	{
		// The shared circle is hidden so it does not stay drawn above the menu.
		if (m_hintCircle.visible)
		{
			m_hintCircle.Hide();
		}
		
		IngameMenuScreen.DoShow();
	}

	private void OnResetButton(MouseResponder btn)  
	{
		LevelController.RestartCurrentLevel();
	}

	private void OnSkipButton(MouseResponder btn)
	{
		// The hint count is parsed from the displayed text; text that does not parse counts as 0,
		// and then the skip does nothing.
		int hintsCount = 0;
		int.TryParse (m_textHintsCount.Text, out hintsCount);

		if (hintsCount > 0)
		{
			LevelController.useSkip = true;

			// A hint is spent only on the first skip of a level; the "_completed" flag then makes
			// later skips of that level free.
			if (!GameState.Has ("level_" + Profiles.current.lastLevel + "_completed")) {
				hintsCount--;
				GameState.Set ("hints_count", hintsCount);
				s_instance.textHintsCount = hintsCount;
				LevelController.hintsCount = hintsCount;
				GameState.Set ("level_" + Profiles.current.lastLevel + "_completed");
			}

			// After scene_story is loaded, the skipped level is saved as completed with a score of
			// 1 for the star records.
			App.LoadLevel ("scene_story");
			LevelController.SaveMaxCompleteLevel ();
			LevelController.currentScore = 1;
			LevelController.SaveLevelScoreForStars ();
		}
	}

	public void OnHelpButton(MouseResponder btn)
	{
		// The help text key comes from the level mode and, for pair and triple modes, from the
		// staying and bomb flags. A mode not listed keeps the empty key.
		string text = string.Empty;
		switch (LevelController.levelMode) 
		{
			case LevelController.LevelMode.Pairs:
			if (LevelController.pairsAttributes.isStaying)
			{
				text = "help_pairs_stay";
			}
			else if (LevelController.pairsAttributes.createBombs)
			{
				text = "help_pairs_bombs";
			}
			else
			{
				text = "help_pairs";
			}
			break;
			case LevelController.LevelMode.Tripples:
			if (LevelController.pairsAttributes.isStaying)
			{
				text = "help_tripples_stay";
			}
			else if (LevelController.pairsAttributes.createBombs)
			{
				text = "help_tripples_bombs";
			}
			else
			{
				text = "help_tripples";
			}
			break;
			case LevelController.LevelMode.TripplesPairs:
			if (LevelController.pairsAttributes.createBombs)
			{
				text = "help_tripples_pairs_bombs";
			}
			else
			{
				text = "help_tripples_pairs";
			}
			break;
			case LevelController.LevelMode.Halfs:
			text = "help_halfs";
			break;
			case LevelController.LevelMode.BlackWhite:
			text = "help_pairs";
			break;
			case LevelController.LevelMode.Heap:
			text = "help_heap";
			break;
			case LevelController.LevelMode.Puzzle:
			text = "help_puzzle";
			break;
			case LevelController.LevelMode.Sliders:
			text = "help_sliders";
			break;
			case LevelController.LevelMode.BigSmall:
			text = "help_bigsmall";
			break;
			case LevelController.LevelMode.Memory:
			text = "help_memory";
			break;
		}

		// When the dialog ends, the first help viewing in each listed mode, once SetIfNot reports
		// the flag as newly set, gives a free hint. Heap, Puzzle, Sliders and Memory get none.
		MessageDialog.DoShow("message_dialog", Localization.GetString(text, "help"), (MessageDialog a) => 
		{
			switch (LevelController.levelMode) 
			{
				case LevelController.LevelMode.Pairs:
				if (GameState.SetIfNot ("hint_pairs_shown"))
				{
					s_instance.ActivateHint (Scene.CurrentScene, true);
				}
				break;
				case LevelController.LevelMode.Tripples:
				if (GameState.SetIfNot ("hint_tripples_shown"))
				{
					s_instance.ActivateHint (Scene.CurrentScene, true);
				}
				break;
				case LevelController.LevelMode.TripplesPairs:
				if (GameState.SetIfNot ("hint_tripples_pairs_shown"))
				{
					s_instance.ActivateHint (Scene.CurrentScene, true);
				}
				break;
				case LevelController.LevelMode.Halfs:
				if (GameState.SetIfNot ("hint_halfs_shown"))
				{
					s_instance.ActivateHint (Scene.CurrentScene, true);
				}
				break;
				case LevelController.LevelMode.BlackWhite:
				if (GameState.SetIfNot ("hint_black_white_shown"))
				{
					s_instance.ActivateHint (Scene.CurrentScene, true);
				}
				break;
				case LevelController.LevelMode.BigSmall:
				if (GameState.SetIfNot ("hint_big_small_shown"))
				{
					s_instance.ActivateHint (Scene.CurrentScene, true);
				}
				break;
			}
		}, 10.0f);
	}

	/// <summary>
	/// Pulses the element forever: scale by 1.2 over 0.3 s, then the reverse, repeated.
	/// </summary>
	public static void BacklightObject(GameElement ge)
	{
		var scaleUp = Actions.ScaleBy.Create(timeDelta: 0.3f, scale: 1.2f);
		var scaleDown = scaleUp.Reverse();
		Actions.SingleAction seq = Actions.Sequence.Create(scaleUp, scaleDown);
		ge.RunAction(Actions.Cyclic.Create(seq as Actions.ActionInterval));   
	}

	/// <summary>
	/// Each 0.6 s pulse ends by calling this method again, as long as there has been no click and
	/// the responder still takes mouse input. Every repeat adds another click handler that sets its
	/// own cycle flag.
	/// </summary>
	static void BacklightObjectUntilClick(MouseResponder m)
	{
		bool cycle = true;
		m.onMouseClick += a => {
			cycle = false;
		};
		
		var scaleUp = Actions.ScaleTo.Create(timeDelta: 0.3f, scale: 1.2f);
		var scaleDown = Actions.ScaleTo.Create(timeDelta: 0.3f, scale: 1.0f);
		Actions.SingleAction seq = Actions.Sequence.Create(
			scaleUp, 
			scaleDown, 
			Actions.CallFunc.Create(() => { 
				if (cycle && !m.ignoreMouse)
					BacklightObjectUntilClick(m); 
			})
		);
		
		m.RunAction(action: seq);
	}


	public int GetSandWatchCount ()
	{
		// Throws when the child text is not an integer.
		return int.Parse (m_sandWatch.transform.GetChild (0).GetComponent<TextMesh> ().text);
	}

	/// <summary>
	/// The first call writes 0; later calls store LevelController.sandWatchCount.
	/// </summary>
	public void SetSWCountInWinLevel()
	{
		if (!GameState.Has ("sand_watch_count")) {

			GameState.Set ("sand_watch_count", 0);
		} else {
			GameState.Set ("sand_watch_count", LevelController.sandWatchCount);
		}
	}



	/// <summary>
	/// Rewards sand watches by the ratio of the level score to its three-star score: 0.1 or more
	/// gives 35 %, 0.6 or more 70 %, 1 or more the full count, truncated. For example 10 watches
	/// and 70 of 100 points give 7. On a replayed level only the difference from the last reward is
	/// added, so 3 earlier and 7 now adds 4, and a lower result takes some back.
	/// </summary>
	public void GetCorrectCountOfSW()
	{
		float countForMaxLevel = LevelController.GetCountOfSandWatchXML (int.Parse(Profiles.current.lastLevel));
		float needScoreForLevel = LevelController.GetThreeStarsScore(int.Parse(Profiles.current.lastLevel));

		float savedSandWatches = 0;
		int res = 0;
		float lastResult = 0;
		float currentScore = 0;

		currentScore = LevelController.currentScore;
		float progresNeed = currentScore / needScoreForLevel;

		// This runs first so the stored total matches LevelController.sandWatchCount before the
		// reward is added.
		SetSWCountInWinLevel();
		float.TryParse( GameState.Get ("sand_watch_count", 0).ToString(), out savedSandWatches);



		
		// A level counts as new when no "_score" key exists for it yet.
		if (!GameState.Has("level_" + Profiles.current.lastLevel + "_score"))
		{
			if (progresNeed >= 0.1f)
			{
				res = (int)(countForMaxLevel * 0.35f);
			}

			if (progresNeed >= 0.6f)
			{
				res = (int)(countForMaxLevel * 0.7f);
			}

			if (progresNeed >= 1f)
			{
				res = (int)countForMaxLevel;
			}

			GameState.Set ("sand_watch_count", savedSandWatches + res);
			GameState.Set("level_" + Profiles.current.lastLevel + "_count_of_get_SW", res);
		}
		else
		{
			float.TryParse( GameState.Get ("level_" + Profiles.current.lastLevel + "_count_of_get_SW", 0).ToString(), out lastResult);

			if (progresNeed >= 0.1f)
			{
				res = (int)(countForMaxLevel * 0.35f);
			}

			if (progresNeed >= 0.6f)
			{
				res = (int)(countForMaxLevel * 0.7f);
			}

			if (progresNeed >= 1f)
			{
				res = (int)countForMaxLevel;
			}

			GameState.Set ("sand_watch_count", savedSandWatches + res - lastResult);
			GameState.Set("level_" + Profiles.current.lastLevel + "_count_of_get_SW", res);
		}
	}

	/// <summary>
	/// The button is shown and filled only once a stored count exists.
	/// </summary>
	public void CheckedHavingSWTrue()
	{
		if (GameState.Has ("sand_watch_count")) {

			m_sandWatch.Show ();

			int.TryParse(GameState.Get ("sand_watch_count", 0).ToString(), out LevelController.sandWatchCount);
			m_sandWatch.transform.GetChild (0).GetComponent<TextMesh> ().text = LevelController.sandWatchCount.ToString();
		}
	}

	/// <summary>
	/// Only computes a value: the displayed count minus amount, or 0 when the display is already 0
	/// or less.
	/// </summary>
	private int DecreaseSandWatchCount(int amount)
	{

		if(GetSandWatchCount() > 0)
		{
			return GetSandWatchCount() - amount;
		}
		else
		{
			return 0;
		}
	}

	private int IncreaseSandWatchCount(int amount)
	{
		return GetSandWatchCount() + amount;
	}

	/// <summary>
	/// Unity's object-to-bool test skips a missing or destroyed timer; when both exist, both get
	/// the extra time.
	/// </summary>
	void AddTimeWhenUseSandWatch()
	{
		if (HOGenerator.levelTimer) {
			HOGenerator.levelTimer.timeToFire += LevelController.sandWatchGiveTime;
		}

		if (MemoryGenerator.levelTimer) {
			MemoryGenerator.levelTimer.timeToFire += LevelController.sandWatchGiveTime;
		}
	}

	/// <summary>
	/// The displayed count is copied to LevelController and the text drops by one, staying at 0
	/// when empty. Time is added only when the count was positive. The stored GameState count is
	/// not changed here.
	/// </summary>
	public void SandWatchFunc(MouseResponder btn)
	{
		LevelController.sandWatchCount = GetSandWatchCount();
		m_sandWatch.transform.GetChild(0).GetComponent<TextMesh>().text = DecreaseSandWatchCount(1).ToString();

		if (LevelController.sandWatchCount > 0) {
			LevelController.sandWatchCount--;
			AddTimeWhenUseSandWatch ();
			t_time_plus.transform.localPosition = new Vector3 (865f, 60f, -130f);
			t_time_plus.Show ();
			// Clearing earlier actions restarts the "+time" label on each use: it rises 40 units
			// over 2 s while it fades out over 4.5 s.
			t_time_plus.actionManager.RemoveAllActions ();
			t_time_plus.RunAction (Actions.MoveTo.Create (2f, new Vector3 (865f, 100f, -5130f)));
			t_time_plus.RunAction (Actions.FadeOut.Create (4.5f));
			
		}
	}


	public void ProgresBarAction()
	{
		needScore = LevelController.GetThreeStarsScore(int.Parse(Profiles.current.lastLevel));
		Debug.Log("needscore = " + needScore);

		// The ratio is current score over three-star score; with 20 frames, 0.5 shows frame 9, and
		// 1 or more the last frame.
		float starsProgress = LevelController.currentScore / needScore;
		LevelController.needPointsForThreeStar = needScore;

		if (starsProgress < 1)
		{
			progresLine.frame = (int)((progresLine.framesCount - 1) * (starsProgress));
		} 
		else
		{
			progresLine.frame = progresLine.framesCount - 1;
		}

		// Stars are only ever turned on here; ProgresBarResetValue hides them again.
		if (!s_starOne.visible && starsProgress >= LevelController.needProgresForOneStar)
		{
			s_starOne.visible = true;
		}
		if (!s_starTwo.visible && starsProgress >= LevelController.needProgresForTwoStar)
		{
			s_starTwo.visible = true;
		}
		if (!s_starThree.visible && starsProgress >= LevelController.needProgresForThreeStar)
		{
			s_starThree.visible = true;
		}
	}

	/// <summary>
	/// Empties the bar and hides all three stars for a new level.
	/// </summary>
	public void ProgresBarResetValue()
	{
		progresLine.frame = 0;
		s_starOne.visible = false;
		s_starTwo.visible = false;
		s_starThree.visible = false; 
	}
}
