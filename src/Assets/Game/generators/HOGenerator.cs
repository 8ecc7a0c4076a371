using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using Actions;

/// <summary>
/// Every member is static, so all state lives for the whole run and is reset only by InitValues.
/// Starting a second level means calling another Generate* method, which overwrites the counters
/// and the timer setup.
/// </summary>
public class HOGenerator
{
	//test stats
	public class HOStatistics
	{
		public int levelScore;
		public int levelTime;
		public int crystalsFound;
		public int crystalsTotal;
		public int totalCombos;
		public int longestCombo;
		public int comboScore;
		public int hintsUsed;
	}

	/// <summary>
	/// Margins that bound every random spawn position, drag and relocation: x is drawn from
	/// [OFFSET_LEFT, ScreenWidth - OFFSET_RIGHT) and y from [OFFSET_BOTTOM, ScreenHeight -
	/// OFFSET_TOP). For a 1920×1080 screen that is x 300..1619 and y 200..879, because the integer
	/// Random.Range excludes its maximum.
	/// </summary>
	public const int OFFSET_LEFT = 300;
	public const int OFFSET_RIGHT = 300;
	public const int OFFSET_BOTTOM = 200;
	public const int OFFSET_TOP = 200;
	/// <summary>
	/// Extra margin used only for pieces in half-picture mode; for a 1920-wide screen their x range
	/// shrinks to 380..1539.
	/// </summary>
	public const int HALFS_ADDITIONAL_OFFSET = 80;
	/// <summary>
	/// Matching groups are layered from z = PAIRS_Z_OFFSET - PAIRS_INTERVAL = -305, stepping
	/// another -5 per group. Fakes use their own band that starts at -1 and steps by -1 per sprite.
	/// </summary>
	public const int PAIRS_INTERVAL = 5;
	public const int PAIRS_Z_OFFSET = -300;
	/// <summary>
	/// Fixed stack positions used by GenerateHeap in double mode: the first piece of each pair goes
	/// to heap 1 and the second to heap 2.
	/// </summary>
	public const int HEAP_1_X = 450;
	public const int HEAP_1_Y = 350;
	public const int HEAP_2_X = 1450;
	public const int HEAP_2_Y = 800;
	/// <summary>
	/// Minimum spacing between same-named pieces, used by CheckDistance at spawn time and by
	/// BombShakeItems when scattering.
	/// </summary>
	public const int MIN_DISTANCE = 300;

	const int DEFAULT_TIME = 600;
	/// <summary>
	/// A match counts as a combo when it comes less than this many seconds, measured on the level
	/// timer, after the previous match.
	/// </summary>
	const float COMBO_TIME = 5f;
	/// <summary>
	/// Base points per completed group. The combo bonus is this value times the combo multiplier,
	/// capped at MAX_COMBO_POINTS.
	/// </summary>
	const int POINTS_FOR_PAIR = 5;
	const float POINTS_COMBO_COEFFICIENT = 1; 
	/// <summary>
	/// Cap for the combo bonus. ShakePiece also uses it as the shake height in units.
	/// </summary>
	const int MAX_COMBO_POINTS = 20;
	/// <summary>
	/// Number of collected crystals that converts into one extra hint, after which the crystal
	/// counter restarts at 0.
	/// </summary>
	const int CRYSTALS_FOR_HINT = 10;
	const int MOVING_INTERVAL = 1;

	/// <summary>
	/// Holds the most recently started shake. Every shake is also kept in shakeCoroutineList so
	/// that it can be stopped.
	/// </summary>
	private static IEnumerator shakeCoroutine;
	/// <summary>
	/// The relocation coroutine started when isMoving is set. WinLevel stops it.
	/// </summary>
	private static IEnumerator movingCoroutine;

	//for showing points text
	private static string pointsCaption;

	/// <summary>
	/// First piece of the current selection. A later click must share its name to extend the
	/// selection; FakeClick also sets it, so a click after a fake always starts a new selection.
	/// </summary>
	static MouseResponder selectedSprite = null;
	/// <summary>
	/// Pieces in the current selection, in click order. Its count is compared with the group size,
	/// and after a match the fly-out timers remove each piece again.
	/// </summary>
	static List<MouseResponder> activeSprites = new List<MouseResponder>();

	/// <summary>
	/// Created only by the Generate* methods when isMoving is true. Matched pieces are removed so
	/// that MoveRandomPiece stops choosing them.
	/// </summary>
	static List<Sprite> piecesForMove = null;
	
	/// <summary>
	/// Every shake coroutine currently running. Each click handler, HeapDown, BombClick and a
	/// completed match stop them all and clear the list before starting new ones.
	/// </summary>
	static List<IEnumerator> shakeCoroutineList = new List<IEnumerator>();

	/// <summary>
	/// Number of groups to find. WinLevel is triggered when pairsFound reaches it.
	/// </summary>
	public static int pairsTotal = 0;
	/// <summary>
	/// Number of completed groups, incremented once per match by the click handlers.
	/// </summary>
	static int pairsFound = 0;
	/// <summary>
	/// Crystals collected toward the next hint, kept in 0..CRYSTALS_FOR_HINT-1 between clicks and
	/// saved across levels through GameState.
	/// </summary>
	static int crystalsCount = 0;
	/// <summary>
	/// A Timer component added to the current scene by InitValues. The code treats the drop in
	/// timeToFire as elapsed seconds; it drives combos, drag timing and the time bonus.
	/// </summary>
	public static Timer levelTimer = null;
	/// <summary>
	/// Value of levelTimer.timeToFire at the previous match, or at level start, used by AddPoints
	/// to measure the gap between matches.
	/// </summary>
	private static float lastPairTime = 0;
	/// <summary>
	/// Current combo step. AddPoints multiplies POINTS_FOR_PAIR by it and then increments it, and
	/// resets it to 1 after a slow match.
	/// </summary>
	static int comboMultiplier = 1;
	/// <summary>
	/// When true, a completed group leaves its first-selected piece on the board with MovingClick
	/// instead of removing it. InitValues resets it, and GeneratePairs and GenerateTripples set it
	/// from their stay argument.
	/// </summary>
	public static bool isStaying = false;
	static bool getCombo = false;

	/// <summary>
	/// Shared statistics instance. There is only one, so each call to InitValues clears the
	/// previous level's values.
	/// </summary>
	public static HOStatistics stats = new HOStatistics();

	/// <summary>
	/// Builds a level of two-piece groups. It draws pairsCount textures for the groups and
	/// fakeCount other textures for single decoys from the listed ho_elements groups, spawns them,
	/// and optionally adds movement, bombs and leaves.
	/// </summary>
	public static void GeneratePairs(List<string> groups, int fakeCount = 100, int pairsCount = 40, bool isMoving = false, bool stay = false, bool createBombs = false, int countOfBombs = 0, bool createLeaves = false, int countOfLeaves = 0)
	{
		// Must come first: it resets counters, sets scene_pairs for FindAllToolsAtScene below and
		// refills the leaf slots that GenerateLeaves consumes.
		InitValues(pairsCount);

		List<Texture2D> allFiles = new List<Texture2D>();

		List<Texture2D> pairTexList = new List<Texture2D>();
		List<Texture2D> fakeTexList = new List<Texture2D>();
		List<Texture2D> crysTexList = new List<Texture2D>();

		List<Texture2D> bombTexList = new List<Texture2D>();
		List<Texture2D> leavesTexList = new List<Texture2D>();

		if (isMoving)
		{
			piecesForMove = new List<Sprite>();
		}

		isStaying = stay;

		foreach (string group in groups)
		{
			// Textures from all requested groups are merged into one pool, so pairs and fakes can
			// come from any of them.
			foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_elements/" + group))
			{
				allFiles.Add(tex);
			}
		}
		// Draws without replacement: each chosen texture is removed from the pool. The pool must
		// hold at least pairsCount + fakeCount textures; once it is empty, Random.Range(0, 0)
		// returns 0 and allFiles[0] throws.
		for (int i = 0; i < pairsCount; i++)
		{
			int index = UnityEngine.Random.Range(0, allFiles.Count);
			Texture2D tex = allFiles[index];
			allFiles.Remove(tex);
			pairTexList.Add(tex);
		}
		// Fakes are drawn from what the pair draw left behind, so no fake shares a texture, and
		// therefore a name, with a matching group.
		for (int i = 0; i < fakeCount; i++)
		{
			int index = UnityEngine.Random.Range(0, allFiles.Count);
			Texture2D tex = allFiles[index];
			allFiles.Remove(tex);
			fakeTexList.Add(tex);
		}

		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_crystals/"))
		{
			crysTexList.Add(tex);
		}
		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_bombs/"))
		{
			bombTexList.Add(tex);
		}

		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_leaves/"))
		{
			leavesTexList.Add(tex);
		}

		float x = UI.leftSide;
		float y = UI.bottomSide;
		float z = -1;
		// Each fake gets its own z, starting at -1 and stepping by -1, so fakes never share a
		// depth with one another.
		foreach (Texture2D tex in fakeTexList)
		{
			Sprite sprite = Sprite.Create("fake_" + tex.name, Shader.Find("evnodor/Sprites/Normal"), tex);
			sprite.transform.parent = Scene.CurrentScene.transform;
			sprite.HotSpotToCenter();
			x = UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
			y = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);
			sprite.transform.localPosition = new Vector3(x, y, z);
			sprite.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
			float scale = 1;
			sprite.transform.localScale = new Vector3(scale, scale, scale);
			sprite.visible = true;
			sprite.ignoreMouse = false;
			sprite.opacity = 1f;
			// The hit-test map is looked up by texture name in ho_atc_full, so clicks follow the
			// picture's shape rather than its rectangle.
			sprite.hitTestMap = Resources.Load("ho_atc_full/" + tex.name + ".png.atc", typeof(TextAsset)) as TextAsset;
			sprite.onMouseClick += FakeClick;
			sprite.Show();
			sprite.tag = "fake";
			if (isMoving)
			{
				piecesForMove.Add(sprite);
			}

			z--;
		}



		// Starting depth of the first group, -305. It is lowered by 5 after each group so every
		// group has its own layer.
		float pairZ = PAIRS_Z_OFFSET - PAIRS_INTERVAL;
		bool addCrystal = false;

		foreach (Texture2D tex in pairTexList)
		{
			// Flips on each group, so the 1st, 3rd, 5th… groups get a crystal: 40 groups give 20
			// crystals.
			addCrystal = !addCrystal;

			List<Vector3> coordsList = new List<Vector3>();
			coordsList.Clear();
			for (int i = 0; i < 2; i++)
			{
				Sprite sprite = Sprite.Create("pair_" + tex.name, Shader.Find("evnodor/Sprites/Normal"), tex);
				sprite.transform.parent = Scene.CurrentScene.transform;
				sprite.HotSpotToCenter();
				x = UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
				y = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);

				// Here the first draw is stored before the check. The second piece is redrawn
				// until it is at least MIN_DISTANCE from every stored point other than an exact
				// duplicate, and that includes its own first draw, because CheckDistance skips a
				// distance of 0.
				coordsList.Add(new Vector3(x, y, pairZ));

				if (i != 0)
				{
					// Only pieces after the first are checked; the first piece of a group may land
					// anywhere in the bounds.
					if (!CheckDistance(new Vector3(x, y, pairZ), coordsList))
					{
						while (!CheckDistance(new Vector3(x, y, pairZ), coordsList))
						{
							x = UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
							y = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);
						}
					}
				}

				sprite.transform.localPosition = new Vector3(x, y, pairZ);
				sprite.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
				float scale = 1;
				sprite.transform.localScale = new Vector3(scale, scale, scale);
				sprite.visible = true;
				sprite.ignoreMouse = false;
				sprite.opacity = 1f;
				sprite.hitTestMap = Resources.Load("ho_atc_full/" + tex.name + ".png.atc", typeof(TextAsset)) as TextAsset;
				sprite.tag = "pair";
				sprite.onMouseClick += PairsClick;

				sprite.Show();
				if (isMoving)
				{
					piecesForMove.Add(sprite);
				}

				// The crystal goes on the first piece of the group, one z unit above it.
				if (i == 0 && addCrystal)
				{
					GenerateCrystal(crysTexList, x, y, pairZ);
				}
			}

			pairZ -= PAIRS_INTERVAL;
		}

		// Must run after all pieces exist and before the mover starts, since MoveRandomPiece and
		// the bomb logic read the sceneGamingObjects list it builds.
		FindAllToolsAtScene();

		if (isMoving)
		{
			// Takes piecesForMove as the list to animate. The click handlers later remove matched
			// pieces from this same list.
			movingCoroutine = MoveRandomPiece(piecesForMove);
			Scene.CurrentScene.StartCoroutine(movingCoroutine);
		}

		if (createBombs) {
			for (int i = 0; i < countOfBombs; i++) {
				// Bombs spawn at the depth after the last group, plus a random 0..299.
				GenerateBombs (bombTexList, UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT), UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP),pairZ);
			}
		}

		if (createLeaves) {
			for (int i = 0; i < countOfLeaves; i++) {
				// The loop index makes each leaf name unique, and every leaf takes one of the 15
				// slots from InitValues, so countOfLeaves must not exceed the slots left.
				GenerateLeaves (leavesTexList, i);

			}
		}
	
	}

	/// <summary>
	/// Selection handler for two-piece groups, also used by GenerateBlackWhite and by HeapDown on a
	/// short press. Example: click A (pair_x) and it becomes the selection and shakes; click B
	/// (pair_x) and the group is complete; clicking C (pair_y) after A would instead stop A's shake
	/// and make C the new selection.
	/// </summary>
	private static void PairsClick(MouseResponder mr)
	{
		AudioSystem.PlaySound("ho/activate_" + UnityEngine.Random.Range(1, 4) );
		// Extends the selection only with a different, not yet selected piece that has the same
		// name as the first one. Pieces of a group share "pair_" + texture name, and fakes use
		// "fake_", so a fake never extends a selection.
		if (selectedSprite != null && selectedSprite.name == mr.name && selectedSprite != mr && !activeSprites.Contains(mr))
		{
			activeSprites.Add(mr);
			shakeCoroutine = ShakePiece(mr);
			shakeCoroutineList.Add(shakeCoroutine);
			Scene.CurrentScene.StartCoroutine(shakeCoroutine);

			// Two pieces selected means the group is complete.
			if(activeSprites.Count == 2)
			{
				// Removes the handlers of the last-clicked piece so it cannot be clicked again
				// while it flies out. The input blocker below covers the other piece.
				mr.onMouseClick = null;
				mr.onMouseDown = null;
				// Stops the shake loops. The shake actions already queued on the pieces are
				// removed below by RemoveAllActions.
				if (shakeCoroutineList.Count > 0)
				{
					foreach (IEnumerator shake in shakeCoroutineList)
					{
						Scene.CurrentScene.StopCoroutine(shake);
					}
					shakeCoroutineList.Clear();
				}

				AudioSystem.PlaySound ("ho/pair_find_1");

				// Counted now, but the win check waits until the pieces have left the screen.
				pairsFound++;
				IngamePanel.instance.textPairsLeft = pairsTotal - pairsFound;
		
				// Must run before ShowPointsText in the timer below, because it sets
				// pointsCaption.
				AddPoints ();

				selectedSprite = null;
				bool getStaying = true;
				MouseResponder staySprite = null;
				foreach (MouseResponder resp in activeSprites)
				{
					// In stay mode the first piece in activeSprites, the one selected first, stays
					// on the board. Its click now only moves it to a random spot, and it still
					// counts as found.
					if (getStaying && isStaying)
					{
						getStaying = false;
						staySprite = resp;
						resp.onMouseClick = MovingClick;
					}
					else
					{
						// Clears the running shake moves so they do not fight the fly-out actions
						// that follow.
						resp.actionManager.RemoveAllActions();
						// Stops MoveRandomPiece from relocating a piece that is leaving.
						if (piecesForMove != null && piecesForMove.Contains(resp as Sprite))
						{
							piecesForMove.Remove(resp as Sprite);
						}
						resp.RunAction(RotateTo.Create(0.2f, 0));
						resp.RunAction(ScaleTo.Create(0.2f, 1));
						resp.RunAction(Actions.MoveTo.Create(0.2f, new Vector3(UI.middle.x, UI.middle.y, -800)));
					}


				}
				// The staying piece is taken out of activeSprites so the timers below neither move
				// nor destroy it.
				if (staySprite != null)
				{
					activeSprites.Remove(staySprite);
					staySprite = null;
				}

				// Blocks input during the first 0.3 s of the animation. It is hidden again before
				// the pieces are destroyed, which happens 0.3 s later.
				Scene.CurrentScene.m_inputBlocker.Show();
				// After 0.3 s at the centre the pieces move to y = 200 and, 0.3 s after that, each
				// one is removed and destroyed.
				Scene.CurrentScene.AddTimer (.3f, delegate(Timer t) {
					ShowPointsText();
					foreach (MouseResponder resp in activeSprites)
					{
						resp.RunAction(Actions.MoveTo.Create(0.2f, new Vector3(UI.middle.x, 200, -800)));
						Scene.CurrentScene.AddTimer (.3f, delegate(Timer t2) {
							// Checked once per departing piece. WinLevel guards itself with
							// winLevelPending, so calling it twice for the same match runs it only
							// once.
							if (pairsFound == pairsTotal)
							{
								WinLevel();
							}
							activeSprites.Remove(resp);
							resp.Destroy();
						});
					}
					Scene.CurrentScene.m_inputBlocker.Hide();
				});
			}
		}
		else
		{
			// Any click that does not extend the selection cancels all shakes and the current
			// selection.
			if (shakeCoroutineList.Count > 0)
			{
				foreach (IEnumerator shake in shakeCoroutineList)
				{
					Scene.CurrentScene.StopCoroutine(shake);
				}
				shakeCoroutineList.Clear();
			}
			// Clicking a new piece starts a fresh selection with it, while clicking the selected
			// piece again just deselects it.
			if (selectedSprite != mr)
			{
				activeSprites.Clear();
				activeSprites.Add(mr);
				selectedSprite = mr;
				shakeCoroutine = ShakePiece(mr);
				shakeCoroutineList.Add(shakeCoroutine);
				Scene.CurrentScene.StartCoroutine(shakeCoroutine);
			}
			else
			{
				activeSprites.Clear();
				selectedSprite = null;
			}
		}

	}

	/// <summary>
	/// Like GeneratePairs, but each group has three pieces, every fake texture is spawned twice,
	/// and matches are handled by TripplesClick.
	/// </summary>
	public static void GenerateTripples(List<string> groups, int fakeCount = 100, int pairsCount = 40, bool isMoving = false, bool stay = false,   bool createBombs = false, int countOfBombs = 0, bool createLeaves = false, int countOfLeaves = 0)
	{
		InitValues(pairsCount);
		List<Texture2D> allFiles = new List<Texture2D>();

		List<Texture2D> pairTexList = new List<Texture2D>();
		List<Texture2D> fakeTexList = new List<Texture2D>();
		List<Texture2D> crysTexList = new List<Texture2D>();

		List<Texture2D> bombTexList = new List<Texture2D>();
		List<Texture2D> leavesTexList = new List<Texture2D>();

		if (isMoving)
		{
			piecesForMove = new List<Sprite>();
		}

		isStaying = stay;

		foreach (string group in groups)
		{
			UnityEngine.Debug.Log("grp " + group);
			foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_elements/" + group))
			{
				allFiles.Add(tex);
			}
		}
		for (int i = 0; i < pairsCount; i++)
		{
			int index = UnityEngine.Random.Range(0, allFiles.Count);
			Texture2D tex = allFiles[index];
			allFiles.Remove(tex);
			pairTexList.Add(tex);
		}
		for (int i = 0; i < fakeCount; i++)
		{
			int index = UnityEngine.Random.Range(0, allFiles.Count);
			Texture2D tex = allFiles[index];
			allFiles.Remove(tex);
			fakeTexList.Add(tex);
		}

		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_crystals/"))
		{
			crysTexList.Add(tex);
		}
		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_bombs/"))
		{
			bombTexList.Add(tex);
		}

		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_leaves/"))
		{
			leavesTexList.Add(tex);
		}

		float x = UI.leftSide;
		float y = UI.bottomSide;
		float z = -1;
		foreach (Texture2D tex in fakeTexList)
		{
			// Each fake texture yields two identical "fake_" sprites, so 100 fakes put 200 decoys
			// on screen at z -1 down to -200.
			for (int j = 0; j < 2; j++)
			{
				Sprite sprite = Sprite.Create("fake_" + tex.name, Shader.Find("evnodor/Sprites/Normal"), tex);
				sprite.transform.parent = Scene.CurrentScene.transform;
				sprite.HotSpotToCenter();
				x = UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
				y = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);
				sprite.transform.localPosition = new Vector3(x,y, z);
				sprite.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
				float scale = 1;
				sprite.transform.localScale = new Vector3(scale, scale, scale);
				sprite.visible = true;
				sprite.ignoreMouse = false;
				sprite.opacity = 1f;
				sprite.hitTestMap = Resources.Load("ho_atc_full/" + tex.name + ".png.atc", typeof(TextAsset)) as TextAsset;
				sprite.onMouseClick += FakeClick;
				sprite.Show();
				sprite.tag = "fake";
				if (isMoving)
				{
					piecesForMove.Add(sprite);
				}
				z--;
			}
		}

		float pairZ = PAIRS_Z_OFFSET - PAIRS_INTERVAL;
		bool addCrystal = false;

		foreach (Texture2D tex in pairTexList)
		{
			addCrystal = !addCrystal;

			List<Vector3> coordsList = new List<Vector3>();
			coordsList.Clear();

			// Three pieces per group; each group still counts as one toward pairsTotal.
			for (int i = 0; i < 3; i++)
			{
				Sprite sprite = Sprite.Create("pair_" + tex.name, Shader.Find("evnodor/Sprites/Normal"), tex);
				sprite.transform.parent = Scene.CurrentScene.transform;
				sprite.HotSpotToCenter();
				x = UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
				y = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);

				// The check runs before the point is stored, so every later piece keeps
				// MIN_DISTANCE from each earlier piece of the same group.
				if (i != 0)
				{
					if (!CheckDistance(new Vector3(x, y, pairZ), coordsList))
					{
						while (!CheckDistance(new Vector3(x, y, pairZ), coordsList))
						{
							x = UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
							y = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);
						}
					}
				}
				coordsList.Add(new Vector3(x, y, pairZ));

				sprite.transform.localPosition = new Vector3(x, y, pairZ);
				sprite.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
				float scale = 1;
				sprite.transform.localScale = new Vector3(scale, scale, scale);
				sprite.visible = true;
				sprite.ignoreMouse = false;
				sprite.opacity = 1f;
				sprite.hitTestMap = Resources.Load("ho_atc_full/" + tex.name + ".png.atc", typeof(TextAsset)) as TextAsset;
				sprite.tag = "tripple";
				sprite.onMouseClick += TripplesClick;
				sprite.Show();
				if (isMoving)
				{
					piecesForMove.Add(sprite);
				}

				if (i == 0 && addCrystal)
				{
					GenerateCrystal(crysTexList, x, y, pairZ);
				}
			}

			pairZ -= PAIRS_INTERVAL;
		}

		FindAllToolsAtScene();

		if (isMoving)
		{
			movingCoroutine = MoveRandomPiece(piecesForMove);
			Scene.CurrentScene.StartCoroutine(movingCoroutine);
		}

		if (createBombs) {
			for (int i = 0; i < countOfBombs; i++) {
				GenerateBombs (bombTexList, UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT), UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP),pairZ);
			}
		}

		if (createLeaves) {
			for (int i = 0; i < countOfLeaves; i++) {
				GenerateLeaves (leavesTexList, i);

			}
		}
	}

	/// <summary>
	/// Selection handler for three-piece groups. It follows the same steps as PairsClick, with stay
	/// mode included, but completes on the third piece and flies pieces out above the top edge.
	/// </summary>
	private static void TripplesClick(MouseResponder mr)
	{
		UnityEngine.Debug.Log("tripples click on " + mr.name);
		AudioSystem.PlaySound("ho/activate_" + UnityEngine.Random.Range(1, 4) );
		if (selectedSprite != null && selectedSprite.name == mr.name && selectedSprite != mr && !activeSprites.Contains(mr))
		{
			activeSprites.Add(mr);
			shakeCoroutine = ShakePiece(mr);
			shakeCoroutineList.Add(shakeCoroutine);
			Scene.CurrentScene.StartCoroutine(shakeCoroutine);

			// The group completes on the third same-named piece; the first two just join the
			// selection and shake.
			if(activeSprites.Count == 3)
			{
				
				mr.onMouseClick = null;
				mr.onMouseDown = null;

				if (shakeCoroutineList.Count > 0)
				{
					foreach (IEnumerator shake in shakeCoroutineList)
					{
						Scene.CurrentScene.StopCoroutine(shake);
					}
					shakeCoroutineList.Clear();
				}

				AudioSystem.PlaySound ("ho/pair_find_1");

				pairsFound++;
				IngamePanel.instance.textPairsLeft = pairsTotal - pairsFound;

				UnityEngine.Debug.Log("tripple " + pairsFound);

				AddPoints ();

				selectedSprite = null;

				bool getStaying = true;
				MouseResponder staySprite = null;
				foreach (MouseResponder resp in activeSprites)
				{
					if (getStaying && isStaying)
					{
						getStaying = false;
						staySprite = resp;
						resp.onMouseClick = MovingClick;
					}
					else
					{
						resp.actionManager.RemoveAllActions();
						if (piecesForMove != null && piecesForMove.Contains(resp as Sprite))
						{
							piecesForMove.Remove(resp as Sprite);
						}
						resp.RunAction(RotateTo.Create(0.2f, 0));
						resp.RunAction(ScaleTo.Create(0.2f, 1));
						resp.RunAction(Actions.MoveTo.Create(0.2f, new Vector3(UI.middle.x, UI.middle.y, -800)));
					}


				}
				if (staySprite != null)
				{
					activeSprites.Remove(staySprite);
					staySprite = null;
				}

				Scene.CurrentScene.m_inputBlocker.Show();
				Scene.CurrentScene.AddTimer (.3f, delegate(Timer t) {
					ShowPointsText();
					foreach (MouseResponder resp in activeSprites)
					{
						// Pieces leave upward to 200 units above the top of the screen before they
						// are destroyed.
						resp.RunAction(Actions.MoveTo.Create(0.2f, new Vector3(UI.middle.x, UI.topSide + 200, -800)));
						Scene.CurrentScene.AddTimer (.3f, delegate(Timer t2) {
							if (pairsFound == pairsTotal)
							{
								WinLevel();
							}
							activeSprites.Remove(resp);
							resp.Destroy();
						});
					}
					Scene.CurrentScene.m_inputBlocker.Hide();
				});
			}
		}
		else
		{
			if (shakeCoroutineList.Count > 0)
			{
				foreach (IEnumerator shake in shakeCoroutineList)
				{
					Scene.CurrentScene.StopCoroutine(shake);
				}
				shakeCoroutineList.Clear();
			}
			// The selection is cleared before deciding whether to start a new one or deselect.
			activeSprites.Clear();
			if (selectedSprite != mr)
			{
				activeSprites.Add(mr);
				selectedSprite = mr;
				shakeCoroutine = ShakePiece(mr);
				shakeCoroutineList.Add(shakeCoroutine);
				Scene.CurrentScene.StartCoroutine(shakeCoroutine);
			}
			else
			{
				selectedSprite = null;
			}
		}

	}

	/// <summary>
	/// Mixed mode: groups alternate between three pieces and two, starting with three, so 40 groups
	/// give 20 triples and 20 pairs, 100 pieces in all. It takes no stay argument, so isStaying
	/// stays false after InitValues.
	/// </summary>
	public static void GenerateTripplePairs(List<string> groups, int fakeCount = 100, int pairsCount = 40, bool isMoving = false,  bool createBombs = false, int countOfBombs = 0, bool createLeaves = false, int countOfLeaves = 0)
	{
		InitValues(pairsCount);
		List<Texture2D> allFiles = new List<Texture2D>();
		
		List<Texture2D> pairTexList = new List<Texture2D>();
		List<Texture2D> fakeTexList = new List<Texture2D>();
		List<Texture2D> crysTexList = new List<Texture2D>();

		List<Texture2D> bombTexList = new List<Texture2D>();
		List<Texture2D> leavesTexList = new List<Texture2D>();

		if (isMoving)
		{
			piecesForMove = new List<Sprite>();
		}
		
		foreach (string group in groups)
		{
			UnityEngine.Debug.Log("grp " + group);
			foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_elements/" + group))
			{
				allFiles.Add(tex);
			}
		}
		for (int i = 0; i < pairsCount; i++)
		{
			int index = UnityEngine.Random.Range(0, allFiles.Count);
			Texture2D tex = allFiles[index];
			allFiles.Remove(tex);
			pairTexList.Add(tex);
		}
		for (int i = 0; i < fakeCount; i++)
		{
			int index = UnityEngine.Random.Range(0, allFiles.Count);
			Texture2D tex = allFiles[index];
			allFiles.Remove(tex);
			fakeTexList.Add(tex);
		}
		
		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_crystals/"))
		{
			crysTexList.Add(tex);
		}
		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_bombs/"))
		{
			bombTexList.Add(tex);
		}

		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_leaves/"))
		{
			leavesTexList.Add(tex);
		}

		float x = UI.leftSide;
		float y = UI.bottomSide;
		float z = -1;
		foreach (Texture2D tex in fakeTexList)
		{
			Sprite sprite = Sprite.Create("fake_" + tex.name, Shader.Find("evnodor/Sprites/Normal"), tex);
			sprite.transform.parent = Scene.CurrentScene.transform;
			sprite.HotSpotToCenter();
			x = UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
			y = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);
			sprite.transform.localPosition = new Vector3(x, y, z);
			sprite.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
			float scale = 1;
			sprite.transform.localScale = new Vector3(scale, scale, scale);
			sprite.visible = true;
			sprite.ignoreMouse = false;
			sprite.opacity = 1f;
			sprite.hitTestMap = Resources.Load("ho_atc_full/" + tex.name + ".png.atc", typeof(TextAsset)) as TextAsset;
			sprite.onMouseClick += FakeClick;
			sprite.Show();
			sprite.tag = "fake";
			
			if (isMoving)
			{
				piecesForMove.Add(sprite);
			}
			
			z--;
		}
		
		float pairZ = PAIRS_Z_OFFSET - PAIRS_INTERVAL;
		bool addCrystal = false;
		// Flips before each group, so the first group is a triple.
		bool isTripple = false;
		foreach (Texture2D tex in pairTexList)
		{
			addCrystal = !addCrystal;
			isTripple = !isTripple;
			int count = isTripple ? 3 : 2;
			
			List<Vector3> coordsList = new List<Vector3>();
			coordsList.Clear();
			
			for (int i = 0; i < count; i++)
			{
				Sprite sprite = Sprite.Create("pair_" + tex.name, Shader.Find("evnodor/Sprites/Normal"), tex);
				sprite.transform.parent = Scene.CurrentScene.transform;
				sprite.HotSpotToCenter();
				x = UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
				y = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);
				
				if (i != 0)
				{
					if (!CheckDistance(new Vector3(x, y, pairZ), coordsList))
					{
						while (!CheckDistance(new Vector3(x, y, pairZ), coordsList))
						{
							x = UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
							y = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);
						}
					}
				}
				coordsList.Add(new Vector3(x, y, pairZ));
				
				sprite.transform.localPosition = new Vector3(x, y, pairZ);
				sprite.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
				float scale = 1;
				sprite.transform.localScale = new Vector3(scale, scale, scale);
				sprite.visible = true;
				sprite.ignoreMouse = false;
				sprite.opacity = 1f;
				sprite.hitTestMap = Resources.Load("ho_atc_full/" + tex.name + ".png.atc", typeof(TextAsset)) as TextAsset;
				// The tag carries the group size to TripplesPairsClick, which has no other way to
				// know whether a name belongs to a pair or a triple.
				sprite.tag = isTripple ? "tripple" : "pair";
				sprite.onMouseClick += TripplesPairsClick;
				sprite.Show();
				if (isMoving)
				{
					piecesForMove.Add(sprite);
				}

				if (i == 0 && addCrystal)
				{
					GenerateCrystal(crysTexList, x, y, pairZ);
				}
			}
			pairZ -= PAIRS_INTERVAL;
		}

		FindAllToolsAtScene();

		if (isMoving)
		{
			movingCoroutine = MoveRandomPiece(piecesForMove);
			Scene.CurrentScene.StartCoroutine(movingCoroutine);
		}

		if (createBombs) {
			for (int i = 0; i < countOfBombs; i++) {
				GenerateBombs (bombTexList, UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT), UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP),pairZ);
			}
		}

		if (createLeaves) {
			for (int i = 0; i < countOfLeaves; i++) {
				GenerateLeaves (leavesTexList, i);
				
			}
		}
	
	
	}

	/// <summary>
	/// Selection handler for mixed groups. The required count comes from the clicked piece's tag,
	/// and there is no stay mode.
	/// </summary>
	private static void TripplesPairsClick(MouseResponder mr)
	{
		UnityEngine.Debug.Log("tripples click on " + mr.name);
		AudioSystem.PlaySound("ho/activate_" + UnityEngine.Random.Range(1, 4) );
		if (selectedSprite != null && selectedSprite.name == mr.name && selectedSprite != mr && !activeSprites.Contains(mr))
		{
			activeSprites.Add(mr);
			shakeCoroutine = ShakePiece(mr);
			shakeCoroutineList.Add(shakeCoroutine);
			Scene.CurrentScene.StartCoroutine(shakeCoroutine);

			bool isTripple = false;
			// "tripple" means three pieces are needed; any other tag means two.
			if (mr.tag == "tripple")
			{
				isTripple = true;
			}

			int count = isTripple ? 3 : 2;
			if(activeSprites.Count == count)
			{
				
				mr.onMouseClick = null;
				mr.onMouseDown = null;

				if (shakeCoroutineList.Count > 0)
				{
					foreach (IEnumerator shake in shakeCoroutineList)
					{
						Scene.CurrentScene.StopCoroutine(shake);
					}
					shakeCoroutineList.Clear();
				}

				AudioSystem.PlaySound ("ho/pair_find_1");

				pairsFound++;
				IngamePanel.instance.textPairsLeft = pairsTotal - pairsFound;

				UnityEngine.Debug.Log(mr.tag + " " + pairsFound);

				AddPoints ();

				selectedSprite = null;

				// Every selected piece flies out. Unlike PairsClick and TripplesClick, no piece is
				// kept on the board.
				foreach (MouseResponder resp in activeSprites)
				{
					resp.actionManager.RemoveAllActions();
					if (piecesForMove != null && piecesForMove.Contains(resp as Sprite))
					{
						piecesForMove.Remove(resp as Sprite);
					}
					resp.RunAction(RotateTo.Create(0.2f, 0));
					resp.RunAction(ScaleTo.Create(0.2f, 1));
					resp.RunAction(Actions.MoveTo.Create(0.2f, new Vector3(UI.middle.x, UI.middle.y, -800)));
				}
				Scene.CurrentScene.m_inputBlocker.Show();
				Scene.CurrentScene.AddTimer (.3f, delegate(Timer t) {
					ShowPointsText();
					foreach (MouseResponder resp in activeSprites)
					{
						resp.RunAction(Actions.MoveTo.Create(0.2f, new Vector3(UI.middle.x, UI.topSide + 200, -800)));
						Scene.CurrentScene.AddTimer (.3f, delegate(Timer t2) {
							if (pairsFound == pairsTotal)
							{
								WinLevel();
							}
							activeSprites.Remove(resp);
							resp.Destroy();
						});
					}
					Scene.CurrentScene.m_inputBlocker.Hide();
				});

			}
		}
		else
		{
			if (shakeCoroutineList.Count > 0)
			{
				foreach (IEnumerator shake in shakeCoroutineList)
				{
					Scene.CurrentScene.StopCoroutine(shake);
				}
				shakeCoroutineList.Clear();
			}
			activeSprites.Clear();
			if (selectedSprite != mr)
			{
				activeSprites.Add(mr);
				selectedSprite = mr;
				shakeCoroutine = ShakePiece(mr);
				shakeCoroutineList.Add(shakeCoroutine);
				Scene.CurrentScene.StartCoroutine(shakeCoroutine);
			}
			else
			{
				selectedSprite = null;
			}
		}
		
	}

	//halfs
	public static void GenerateHalfs(List<string> groups, int fakeCount = 100, int pairsCount = 40, bool isMoving = false  )
	{
		// Half-picture mode: each group is one texture cut into a left and a right half, and fakes
		// show only their left half. Textures come from ho_halfs; the groups argument is not read.
		// Matches are handled by HalfsClick.
		InitValues(pairsCount);
		if (isMoving)
		{
			piecesForMove = new List<Sprite>();
		}
		
		List<Texture2D> allFiles = new List<Texture2D>();
		List<Texture2D> pairTexList = new List<Texture2D>();
		List<Texture2D> fakeTexList = new List<Texture2D>();
		List<Texture2D> crysTexList = new List<Texture2D>();

		allFiles.Clear();
		pairTexList.Clear();
		fakeTexList.Clear();
		crysTexList.Clear();

		// All textures come from one folder, and the same draw-without-replacement rule applies:
		// the folder must hold at least pairsCount + fakeCount textures.
		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_halfs"))
		{
			allFiles.Add(tex);
		}
		for (int i = 0; i < pairsCount; i++)
		{
			int index = UnityEngine.Random.Range(0, allFiles.Count);
			Texture2D tex = allFiles[index];
			allFiles.Remove(tex);
			pairTexList.Add(tex);
		}
		for (int i = 0; i < fakeCount; i++)
		{
			int index = UnityEngine.Random.Range(0, allFiles.Count);
			Texture2D tex = allFiles[index];
			allFiles.Remove(tex);
			fakeTexList.Add(tex);
		}
		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_crystals/"))
		{
			crysTexList.Add(tex);
		}


		float x = UI.leftSide;
		float y = UI.bottomSide;
		float halfsZ = -1;

		foreach (Texture2D tex in fakeTexList)
		{
			// Fakes always show the left half, with the matching hit map from ho_atc_half/0.
			Texture2D tmp = CropTexture(tex, new Rect(0, 0, tex.width / 2, tex.height));
			Sprite sprite = Sprite.Create("fake_" + tex.name, Shader.Find("evnodor/Sprites/Normal"), tmp);
			sprite.transform.parent = Scene.CurrentScene.transform;
			sprite.HotSpotToCenter();
			x = UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
			y = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);
			sprite.transform.localPosition = new Vector3(x, y, halfsZ);
			sprite.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
			float scale = 1;
			sprite.transform.localScale = new Vector3(scale, scale, scale);
			sprite.visible = true;
			sprite.ignoreMouse = false;
			sprite.opacity = 1f;
			sprite.hitTestMap = Resources.Load("ho_atc_half/0/" + tex.name + ".png.atc", typeof(TextAsset)) as TextAsset;

			// Sets the material's cutoff for the cropped texture.
			sprite.material.SetFloat("_Cutoff", 0.5f);
			sprite.onMouseClick += FakeClick;
			sprite.Show();
			sprite.tag = "fake";
			if (isMoving)
			{
				piecesForMove.Add(sprite);
			}

			halfsZ--;
		}
		
		float pairZ = PAIRS_Z_OFFSET - PAIRS_INTERVAL;
		bool addCrystal = false;

		foreach (Texture2D tex in pairTexList)
		{
			UnityEngine.Debug.Log("allfiles count 2 " + allFiles.Count);
			// Logs an error if a chosen group texture is still in the remaining pool, which the
			// draw above should have prevented.
			if (allFiles.Contains(tex))
			{
				UnityEngine.Debug.LogError("ALERT! tex " + tex.name + " in ALLFILES too!");
			}
				
			addCrystal = !addCrystal;

			List<Vector3> coordsList = new List<Vector3>();
			coordsList.Clear();
			
			for (int i = 0; i < 2; i++)
			{
				// Integer halving. For a 301-pixel-wide texture both rectangles are 150 wide, from
				// x 0 and from x 150, so column 300 is in neither half.
				Rect rectLeft = new Rect(0, 0, tex.width / 2, tex.height);
				Rect rectRight = new Rect(tex.width / 2, 0, tex.width / 2, tex.height);
				Texture2D tmp = null;
				
				if (i == 0)
				{
					tmp = CropTexture(tex, rectLeft);
				}
				else
				{
					tmp = CropTexture(tex, rectRight);
				}
				
				Sprite sprite = Sprite.Create("pair_" + tex.name, Shader.Find("evnodor/Sprites/Normal"), tmp);
				sprite.transform.parent = Scene.CurrentScene.transform;
				sprite.HotSpotToCenter();
				// Halves use a narrower spawn area, 80 units inside the usual margins on each
				// side.
				x = UnityEngine.Random.Range(OFFSET_LEFT + HALFS_ADDITIONAL_OFFSET, App.ScreenWidth - OFFSET_RIGHT - HALFS_ADDITIONAL_OFFSET);
				y = UnityEngine.Random.Range(OFFSET_BOTTOM + HALFS_ADDITIONAL_OFFSET, App.ScreenHeight - OFFSET_TOP - HALFS_ADDITIONAL_OFFSET);

				// As in GeneratePairs, the first draw is stored before the check, so a redraw also
				// has to keep MIN_DISTANCE from that first draw.
				coordsList.Add(new Vector3(x, y, pairZ));
				if (i != 0)
				{
					if (!CheckDistance(new Vector3(x, y, pairZ), coordsList))
					{
						while (!CheckDistance(new Vector3(x, y, pairZ), coordsList))
						{
							x = UnityEngine.Random.Range(OFFSET_LEFT + HALFS_ADDITIONAL_OFFSET, App.ScreenWidth - OFFSET_RIGHT - HALFS_ADDITIONAL_OFFSET);
							y = UnityEngine.Random.Range(OFFSET_BOTTOM + HALFS_ADDITIONAL_OFFSET, App.ScreenHeight - OFFSET_TOP - HALFS_ADDITIONAL_OFFSET);
						}
					}
				}
				sprite.transform.localPosition = new Vector3(x, y, pairZ);
				sprite.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
				float scale = 1;
				sprite.transform.localScale = new Vector3(scale, scale, scale);
				sprite.visible = true;
				sprite.ignoreMouse = false;
				sprite.opacity = 1f;
				// Hit maps are kept per half, in folder 0 for the left half and folder 1 for the
				// right.
				sprite.hitTestMap = Resources.Load("ho_atc_half/" + i + "/" + tex.name + ".png.atc", typeof(TextAsset)) as TextAsset;
				// HalfsClick uses this tag to decide which side of the centre each half moves to.
				sprite.tag = "part_" + i;
				sprite.onMouseClick += HalfsClick;
				sprite.material.SetFloat("_Cutoff", 0.5f);
				sprite.Show();
				if (isMoving)
				{
					piecesForMove.Add(sprite);
				}
			
				if (i == 0 && addCrystal)
				{
					GenerateCrystal(crysTexList, x, y, pairZ);
				}
			}
			pairZ -= PAIRS_INTERVAL;
		}

		FindAllToolsAtScene();

		if (isMoving)
		{
			movingCoroutine = MoveRandomPiece(piecesForMove);
			Scene.CurrentScene.StartCoroutine(movingCoroutine);
		}
	}

	/// <summary>
	/// Selection handler for halves. On a match the two halves meet at the screen centre to form
	/// the whole picture, then rise off the top.
	/// </summary>
	private static void HalfsClick(MouseResponder mr)
	{
		UnityEngine.Debug.Log("halfs click on " + mr.name);
		AudioSystem.PlaySound("ho/activate_" + UnityEngine.Random.Range(1, 4) );
		if (selectedSprite != null && selectedSprite.name == mr.name && selectedSprite != mr && !activeSprites.Contains(mr))
		{
			activeSprites.Add(mr);
			shakeCoroutine = ShakePiece(mr);
			shakeCoroutineList.Add(shakeCoroutine);
			Scene.CurrentScene.StartCoroutine(shakeCoroutine);

			if(activeSprites.Count == 2)
			{
				
				mr.onMouseClick = null;
				mr.onMouseDown = null;
				if (shakeCoroutineList.Count > 0)
				{
					foreach (IEnumerator shake in shakeCoroutineList)
					{
						Scene.CurrentScene.StopCoroutine(shake);
					}
					shakeCoroutineList.Clear();
				}

				AudioSystem.PlaySound ("ho/pair_find_1");

				pairsFound++;
				IngamePanel.instance.textPairsLeft = pairsTotal - pairsFound;

				UnityEngine.Debug.Log("half" + pairsFound);

				AddPoints ();

				foreach (MouseResponder resp in activeSprites)
				{
					resp.actionManager.RemoveAllActions();
					if (piecesForMove != null && piecesForMove.Contains(resp as Sprite))
					{
						piecesForMove.Remove(resp as Sprite);
					}
					resp.RunAction(RotateTo.Create(0.2f, 0));
					resp.RunAction(ScaleTo.Create(0.2f, 1));
					// The left half ("part_0") moves half a sprite width left of the centre and
					// the right half the same distance right. With middle.x 960 and a width of
					// 200, they land at 860 and 1060.
					float sign = resp.tag == "part_0" ? -(resp as Sprite).width / 2 : (resp as Sprite).width / 2;
					resp.RunAction(Actions.MoveTo.Create(0.2f, new Vector3(UI.middle.x + sign, UI.middle.y, -800)));

					// Each half schedules its own blocker and timers, so the blocker is shown
					// twice and hidden twice for one match.
					Scene.CurrentScene.m_inputBlocker.Show();
					Scene.CurrentScene.AddTimer (.3f, delegate(Timer t) {
						ShowPointsText();
						// Keeps the half's current x so the two halves rise together side by side.
						resp.RunAction(Actions.MoveTo.Create(0.2f, new Vector3(resp.transform.position.x, UI.topSide + 200, -800)));
						Scene.CurrentScene.AddTimer (.3f, delegate(Timer t2) {
							if (pairsFound == pairsTotal)
							{
								WinLevel();
							}
							activeSprites.Remove(resp);
							resp.Destroy();

						});
						Scene.CurrentScene.m_inputBlocker.Hide();

					});
				}
			
			}
		}
		else
		{
			if (shakeCoroutineList.Count > 0)
			{
				foreach (IEnumerator shake in shakeCoroutineList)
				{
					Scene.CurrentScene.StopCoroutine(shake);
				}
				shakeCoroutineList.Clear();
			}
			activeSprites.Clear();
			if (selectedSprite != mr)
			{
				activeSprites.Add(mr);
				selectedSprite = mr;
				shakeCoroutine = ShakePiece(mr);
				shakeCoroutineList.Add(shakeCoroutine);
				Scene.CurrentScene.StartCoroutine(shakeCoroutine);
			}
			else
			{
				selectedSprite = null;
			}
		}
		
	}

	//black&white
	public static void GenerateBlackWhite(List<string> groups, int fakeCount = 100, int pairsCount = 40)
	{
		// Colour-versus-grey mode: every group is one grey piece in the left half of the screen
		// and one colour piece in the right half. Fakes alternate in the same way. There is no
		// distance check, movement, bombs or leaves, and matches use PairsClick.
		InitValues(pairsCount);

		List<Texture2D> allFiles = new List<Texture2D>();
		
		List<Texture2D> pairTexList = new List<Texture2D>();
		List<Texture2D> fakeTexList = new List<Texture2D>();
		List<Texture2D> crysTexList = new List<Texture2D>();

		foreach (string group in groups)
		{
			UnityEngine.Debug.Log("grp " + group);
			foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_elements/" + group))
			{
				allFiles.Add(tex);
			}
		}
		for (int i = 0; i < pairsCount; i++)
		{
			int index = UnityEngine.Random.Range(0, allFiles.Count);
			Texture2D tex = allFiles[index];
			allFiles.Remove(tex);
			pairTexList.Add(tex);
		}
		for (int i = 0; i < fakeCount; i++)
		{
			int index = UnityEngine.Random.Range(0, allFiles.Count);
			Texture2D tex = allFiles[index];
			allFiles.Remove(tex);
			fakeTexList.Add(tex);
		}
		
		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_crystals/"))
		{
			crysTexList.Add(tex);
		}
		
		float x = UI.leftSide;
		float y = UI.bottomSide;
		bool isTrue = false;
		float z = -1;
		foreach (Texture2D tex in fakeTexList)
		{
			// Flips for each fake, so the 1st, 3rd, 5th… fakes are grey and on the left and the
			// others are in colour on the right.
			isTrue = !isTrue;
			Sprite sprite = Sprite.Create("fake_" + tex.name, Shader.Find("evnodor/Sprites/Normal"), tex);
			sprite.transform.parent = Scene.CurrentScene.transform;
			sprite.HotSpotToCenter();
			// UI.middle.x is a float, so this is the float Random.Range, whose upper bound is
			// inclusive.
			x = isTrue ? UnityEngine.Random.Range(OFFSET_LEFT, UI.middle.x) : UnityEngine.Random.Range(UI.middle.x, App.ScreenWidth - OFFSET_RIGHT);
			y = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);
			sprite.transform.localPosition = new Vector3(x, y, z);
			sprite.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
			float scale = 1;
			sprite.transform.localScale = new Vector3(scale, scale, scale);
			if (isTrue)
			{
				sprite.GetComponent<Renderer>().material.shader = Shader.Find("evnodor/Sprites/Black and white");
			}
			sprite.visible = true;
			sprite.ignoreMouse = false;
			sprite.opacity = 1f;
			sprite.hitTestMap = Resources.Load("ho_atc_full/" + tex.name + ".png.atc", typeof(TextAsset)) as TextAsset;
			sprite.onMouseClick += FakeClick;
			sprite.Show();
			sprite.tag = "fake";
			z--;
		}

		float pairZ = PAIRS_Z_OFFSET - PAIRS_INTERVAL;
		bool addCrystal = false;
		isTrue = false;
		foreach (Texture2D tex in pairTexList)
		{

			addCrystal = !addCrystal;
			for (int i = 0; i < 2; i++)
			{
				// Flips once per piece across all groups. Because each group has exactly two
				// pieces, the first piece is always grey on the left and the second always in
				// colour on the right.
				isTrue = !isTrue;
				Sprite sprite = Sprite.Create("pair_" + tex.name, Shader.Find("evnodor/Sprites/Normal"), tex);
				sprite.transform.parent = Scene.CurrentScene.transform;
				sprite.HotSpotToCenter();
				x = isTrue ? UnityEngine.Random.Range(OFFSET_LEFT, UI.middle.x) : UnityEngine.Random.Range(UI.middle.x, App.ScreenWidth - OFFSET_RIGHT);
				y = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);
				sprite.transform.localPosition = new Vector3(x, y, pairZ);
				sprite.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
				float scale = 1;
				sprite.transform.localScale = new Vector3(scale, scale, scale);
				if (isTrue)
				{
					sprite.GetComponent<Renderer>().material.shader = Shader.Find("evnodor/Sprites/Black and white");
				}
				sprite.visible = true;
				sprite.ignoreMouse = false;
				sprite.opacity = 1f;
				sprite.hitTestMap = Resources.Load("ho_atc_full/" + tex.name + ".png.atc", typeof(TextAsset)) as TextAsset;
				sprite.tag = "pair";
				sprite.onMouseClick += PairsClick;
				sprite.Show();

				// The crystal sits on the colour piece, the second one, of every other group.
				if (i == 1 && addCrystal)
				{
					GenerateCrystal(crysTexList, x, y, pairZ);
				}
			}
			pairZ -= PAIRS_INTERVAL;
		}
	}

	//BigSmall
	public static void GenerateBigSmall(List<string> groups, int fakeCount = 100, int pairsCount = 40, bool isMoving = false,   bool createBombs = false, int countOfBombs = 0, bool createLeaves = false, int countOfLeaves = 0)
	{
		// Each texture yields two big-small pairs, so the win target is twice the texture count:
		// 40 textures need 80 matches.
		InitValues(pairsCount * 2);
		
		List<Texture2D> allFiles = new List<Texture2D>();
		
		List<Texture2D> pairTexList = new List<Texture2D>();
		List<Texture2D> fakeTexList = new List<Texture2D>();
		List<Texture2D> crysTexList = new List<Texture2D>();
		
		List<Texture2D> bombTexList = new List<Texture2D>();
		List<Texture2D> leavesTexList = new List<Texture2D>();

		if (isMoving)
		{
			piecesForMove = new List<Sprite>();
		}
		
		foreach (string group in groups)
		{
			UnityEngine.Debug.Log("grp " + group);
			foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_elements/" + group))
			{
				allFiles.Add(tex);
			}
		}
		for (int i = 0; i < pairsCount; i++)
		{
			int index = UnityEngine.Random.Range(0, allFiles.Count);
			Texture2D tex = allFiles[index];
			allFiles.Remove(tex);
			pairTexList.Add(tex);
		}
		for (int i = 0; i < fakeCount; i++)
		{
			int index = UnityEngine.Random.Range(0, allFiles.Count);
			Texture2D tex = allFiles[index];
			allFiles.Remove(tex);
			fakeTexList.Add(tex);
		}
		
		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_crystals/"))
		{
			crysTexList.Add(tex);
		}

		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_bombs/"))
		{
			bombTexList.Add(tex);
		}
		
		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_leaves/"))
		{
			leavesTexList.Add(tex);
		}
		
		float x = UI.leftSide;
		float y = UI.bottomSide;
		float z = -1;
		foreach (Texture2D tex in fakeTexList)
		{
			Sprite sprite = Sprite.Create("fake_" + tex.name, Shader.Find("evnodor/Sprites/Normal"), tex);
			sprite.transform.parent = Scene.CurrentScene.transform;
			sprite.HotSpotToCenter();
			x = UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
			y = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);
			sprite.transform.localPosition = new Vector3(x, y, z);
			sprite.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
			float scale = 1;
			sprite.transform.localScale = new Vector3(scale, scale, scale);
			sprite.visible = true;
			sprite.ignoreMouse = false;
			sprite.opacity = 1f;
			sprite.hitTestMap = Resources.Load("ho_atc_full/" + tex.name + ".png.atc", typeof(TextAsset)) as TextAsset;
			sprite.onMouseClick += FakeClick;
			sprite.Show();
			sprite.tag = "fake";
			
			if (isMoving)
			{
				piecesForMove.Add(sprite);
			}
			
			z--;
		}
		
		float pairZ = PAIRS_Z_OFFSET - PAIRS_INTERVAL;
		bool addCrystal = false;
		foreach (Texture2D tex in pairTexList)
		{
			addCrystal = !addCrystal;

			List<Vector3> coordsList = new List<Vector3>();

			// For each texture, the outer loop makes two pairs and the inner loop makes one
			// full-size piece and one half-size piece, so four pieces share one name.
			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					Sprite sprite = Sprite.Create("pair_" + tex.name, Shader.Find("evnodor/Sprites/Normal"), tex);
					sprite.transform.parent = Scene.CurrentScene.transform;
					sprite.HotSpotToCenter();
					x = UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
					y = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);

					UnityEngine.Debug.Log("checking distance for pair " + sprite.name);
					// Every piece, the first included, is checked against all earlier pieces of
					// the same texture; an empty list always passes.
					if (!CheckDistance(new Vector3(x, y, pairZ), coordsList))
					{
						while (!CheckDistance(new Vector3(x, y, pairZ), coordsList))
						{
							x = UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
							y = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);
						}
					}

					coordsList.Add(new Vector3(x, y, pairZ));

					sprite.transform.localPosition = new Vector3(x, y, pairZ);
					sprite.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
					// The first piece of each pair is full size and the second is half size.
					// BigSmallClick only matches pieces whose scales differ.
					float scale = j == 0 ? 1 : 0.5f;
					sprite.transform.localScale = new Vector3(scale, scale, scale);
					sprite.visible = true;
					sprite.ignoreMouse = false;
					sprite.opacity = 1f;
					sprite.hitTestMap = Resources.Load("ho_atc_full/" + tex.name + ".png.atc", typeof(TextAsset)) as TextAsset;
					sprite.tag = "pair";
					sprite.onMouseClick += BigSmallClick;
					sprite.Show();
					if (isMoving)
					{
						piecesForMove.Add(sprite);
					}
					
					// The crystal goes on the full-size piece of both pairs, so a texture with
					// addCrystal set gets two crystals.
					if (j == 0 && addCrystal)
					{
						GenerateCrystal(crysTexList, x, y, pairZ);
					}
				}
				// Lowered once per pair, so the two pairs of a texture sit on different depths.
				pairZ -= PAIRS_INTERVAL;
			}
		}

		FindAllToolsAtScene();

		if (isMoving)
		{
			movingCoroutine = MoveRandomPiece(piecesForMove);
			Scene.CurrentScene.StartCoroutine(movingCoroutine);
		}

		if (createBombs) {
			for (int i = 0; i < countOfBombs; i++) {
				GenerateBombs (bombTexList, UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT), UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP),pairZ);
			}
		}

		if (createLeaves) {
			for (int i = 0; i < countOfLeaves; i++) {
				GenerateLeaves (leavesTexList, i);
				
			}
		}
	
	}

	/// <summary>
	/// Selection handler for big-small mode. Any full-size piece and any half-size piece of the
	/// same texture form a pair; two pieces of equal size do not.
	/// </summary>
	private static void BigSmallClick(MouseResponder mr)
	{
		UnityEngine.Debug.Log("bigsmall click on " + mr.name);
		AudioSystem.PlaySound("ho/activate_" + UnityEngine.Random.Range(1, 4) );
		// Compares the scale of the two pieces' Sprite components, which rules out two full-size
		// or two half-size copies.
		if (selectedSprite != null && selectedSprite.name == mr.name && selectedSprite != mr && selectedSprite.GetComponent<Sprite>().scale != mr.GetComponent<Sprite>().scale && !activeSprites.Contains(mr))
		{

			activeSprites.Add(mr);
			shakeCoroutine = ShakePiece(mr);
			shakeCoroutineList.Add(shakeCoroutine);
			Scene.CurrentScene.StartCoroutine(shakeCoroutine);
			
			if(activeSprites.Count == 2)
			{
				mr.onMouseClick = null;
				mr.onMouseDown = null;
				if (shakeCoroutineList.Count > 0)
				{
					foreach (IEnumerator shake in shakeCoroutineList)
					{
						Scene.CurrentScene.StopCoroutine(shake);
					}
					shakeCoroutineList.Clear();
				}
				AudioSystem.PlaySound ("ho/pair_find_1");

				pairsFound++;
				IngamePanel.instance.textPairsLeft = pairsTotal - pairsFound;

				UnityEngine.Debug.Log("bigsmall " + pairsFound);

				AddPoints ();

				selectedSprite = null;
				foreach (MouseResponder resp in activeSprites)
				{
					resp.actionManager.RemoveAllActions();
					if (piecesForMove != null && piecesForMove.Contains(resp as Sprite))
					{
						piecesForMove.Remove(resp as Sprite);
					}
					resp.RunAction(RotateTo.Create(0.2f, 0));
					resp.RunAction(ScaleTo.Create(0.2f, 1));
					resp.RunAction(Actions.MoveTo.Create(0.2f, new Vector3(UI.middle.x, UI.middle.y, -800)));
				}
				Scene.CurrentScene.m_inputBlocker.Show();
				Scene.CurrentScene.AddTimer (.3f, delegate(Timer t) {
					ShowPointsText();
					foreach (MouseResponder resp in activeSprites)
					{
						resp.RunAction(Actions.MoveTo.Create(0.2f, new Vector3(UI.middle.x, UI.topSide + 200, -800)));
						Scene.CurrentScene.AddTimer (.3f, delegate(Timer t2) {
							if (pairsFound == pairsTotal)
							{
								WinLevel();
							}
							activeSprites.Remove(resp);
							resp.Destroy();
						});
					}
					Scene.CurrentScene.m_inputBlocker.Hide();
				});
			}
		}
		else
		{
			if (shakeCoroutineList.Count > 0)
			{
				foreach (IEnumerator shake in shakeCoroutineList)
				{
					Scene.CurrentScene.StopCoroutine(shake);
				}
				shakeCoroutineList.Clear();
			}
			activeSprites.Clear();
			if (selectedSprite != mr)
			{
				activeSprites.Add(mr);
				selectedSprite = mr;
				shakeCoroutine = ShakePiece(mr);
				shakeCoroutineList.Add(shakeCoroutine);
				Scene.CurrentScene.StartCoroutine(shakeCoroutine);
			}
			else
			{
				selectedSprite = null;
			}
		}
		
	}

	/// <summary>
	/// Heap mode: all pieces start stacked at the screen centre, or on two fixed heaps when
	/// isDouble is set. They are dragged apart with HeapDown, and a short press selects like
	/// PairsClick. When isBW is set, the first piece of every pair uses the black-and-white shader.
	/// </summary>
	public static void GenerateHeap(List<string> groups,  int pairsCount = 40, bool isDouble = false, bool isBW = false)
	{
		InitValues(pairsCount);

		List<Texture2D> allFiles = new List<Texture2D>();

		List<Texture2D> pairTexList = new List<Texture2D>();

		List<Texture2D> crysTexList = new List<Texture2D>();

		List<int> zIndexes = new List<int>();

		// One depth slot per piece, 0..2·pairsCount-1, so each piece gets a distinct layer.
		for (int i = 0; i < pairsCount*2; i++) {
			zIndexes.Add(i);
		}


		foreach (string group in groups)
		{
			UnityEngine.Debug.Log("grp " + group);
			foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_elements/" + group))
			{
				allFiles.Add(tex);
			}
		}
		for (int i = 0; i < pairsCount; i++)
		{
			int index = UnityEngine.Random.Range(0, allFiles.Count);
			Texture2D tex = allFiles[index];
			allFiles.Remove(tex);
			pairTexList.Add(tex);
		}
		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_crystals/"))
		{
			crysTexList.Add(tex);
		}


		float x = UI.leftSide;
		float y = UI.bottomSide;
		// Starts true and flips before the first group, so crystals go on the 2nd, 4th… groups.
		bool addCrystal = true;

		foreach (Texture2D tex in pairTexList)
		{

			addCrystal = !addCrystal;
			for (int j = 0; j < 2; j++)
			{
				// Draws a slot without replacement, which shuffles the stacking order so a pair's
				// two pieces are usually far apart in depth.
				int zIndex = zIndexes[UnityEngine.Random.Range(0, zIndexes.Count)];
				zIndexes.Remove(zIndex);

				// Slot 0 gives z = -300 and slot 79 gives -695, the last slot for 40 pairs.
				float z = - PAIRS_INTERVAL * zIndex + PAIRS_Z_OFFSET;

				string shader = "evnodor/Sprites/Normal";
				if (isBW && j == 0) {
					shader = "evnodor/Sprites/Black and white";
				}


				Sprite sprite = Sprite.Create("pair_" + tex.name, Shader.Find(shader), tex);
				sprite.transform.parent = Scene.CurrentScene.transform;
				sprite.HotSpotToCenter();


				if (isDouble) {
					if (j == 0)
					{	
						sprite.transform.localPosition = new Vector3(HEAP_1_X, HEAP_1_Y, z); 
					}
					else
					{
						sprite.transform.localPosition = new Vector3(HEAP_2_X, HEAP_2_Y, z); 
					}
				}
				else {
					sprite.transform.localPosition = new Vector3(UI.middle.x, UI.middle.y, z); 
				}

				sprite.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
				float scale = 1;
				sprite.transform.localScale = new Vector3(scale, scale, scale);
				sprite.visible = true;
				sprite.ignoreMouse = false;
				sprite.opacity = 1f;
				sprite.hitTestMap = Resources.Load("ho_atc_full/" + tex.name + ".png.atc", typeof(TextAsset)) as TextAsset;
				sprite.tag = "pair";
				// Uses mouse-down rather than click, so HeapDown can tell a drag from a tap.
				sprite.onMouseDown += HeapDown;
				sprite.Show();
			
				if (j == 0 && addCrystal)
				{
					// The crystal is placed at the piece's own position, so it sits on the heap
					// with it.
					GenerateCrystal(crysTexList, sprite.pos.x, sprite.pos.y, z);
				}
	
			}
			
		

		}

	}

	/// <summary>
	/// Press handler for heap pieces: holding longer than 0.1 s drags the piece, and a release
	/// within 0.2 s counts as a click and goes to PairsClick. Between 0.1 s and 0.2 s both can
	/// happen.
	/// </summary>
	private static void HeapDown(MouseResponder mr)
	{
		// Elapsed time is measured by how far the level timer has fallen since the press, so
		// levelTimer must already exist, which InitValues ensures.
		float trackStart = levelTimer.timeToFire;
		float deltaTime = 0f;

		AudioSystem.PlaySound ("ho/heap_pick", false);

		App.TrackMouse(delegate(Vector2 p1)
			{
				deltaTime = trackStart - levelTimer.timeToFire;
				// The piece only follows the mouse after 0.1 s, so a quick tap does not move it.
				if (deltaTime > 0.1f)
				{
					if (shakeCoroutineList.Count > 0)
					{
						foreach (IEnumerator shake in shakeCoroutineList)
						{
							Scene.CurrentScene.StopCoroutine(shake);
						}
						shakeCoroutineList.Clear();
					}
					float x= p1.x;
					float y = p1.y;

					// Clamps the dragged position to the same bounds used for spawning. For a
					// 1920-wide screen, x = 50 becomes 300.
					if (x < OFFSET_LEFT)
					{
						x = OFFSET_LEFT;
					}
					else if (x > App.ScreenWidth - OFFSET_RIGHT)
					{
						x = App.ScreenWidth - OFFSET_RIGHT;
					}

					if (y < OFFSET_BOTTOM)
					{
						y = OFFSET_BOTTOM;
					}
					else if (y > App.ScreenHeight - OFFSET_TOP)
					{
						y = App.ScreenHeight - OFFSET_TOP;
					}
					
					// Keeps the piece's depth, so dragging never changes the stacking order.
					mr.transform.position = new Vector3(x, y, mr.transform.position.z);
				}

			},
			delegate(Vector2 p2)
			{
				AudioSystem.PlaySound ("ho/heap_put", false);
				deltaTime = trackStart - levelTimer.timeToFire;

				// Release before 0.2 s: the press is treated as a selection click on this piece.
				if (deltaTime < 0.2f)
				{
					PairsClick(mr);
				}

				UnityEngine.Debug.Log("time " + deltaTime);
			});

	}

	/// <summary>
	/// Handler for decoys: it only toggles a shake and the selection, and never touches
	/// activeSprites or the score. Because the selection then has a "fake_" name, the next real
	/// click starts a new selection.
	/// </summary>
	private static void FakeClick(MouseResponder mr)
	{
		UnityEngine.Debug.Log("fake click on " + mr.name);
		AudioSystem.PlaySound("ho/activate_" + UnityEngine.Random.Range(1, 4) );
		if (shakeCoroutineList.Count > 0)
		{
			foreach (IEnumerator shake in shakeCoroutineList)
			{
				Scene.CurrentScene.StopCoroutine(shake);
			}
			shakeCoroutineList.Clear();
		}
		// Clicking the same fake twice deselects it. The second click has already stopped its
		// shake above.
		if (selectedSprite != mr)
		{
			shakeCoroutine = ShakePiece(mr);
			shakeCoroutineList.Add(shakeCoroutine);
			Scene.CurrentScene.StartCoroutine(shakeCoroutine);
			selectedSprite = mr;
		}
		else
		{
			selectedSprite = null;
		}
		
	}
	/// <summary>
	/// Handler for a piece kept in stay mode: each click slides it to a new random spot in 0.5 s,
	/// keeping its depth.
	/// </summary>
	private static void MovingClick(MouseResponder mr)
	{
		int x = UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
		int y = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);
		mr.RunAction(Actions.MoveTo.Create(0.5f, new Vector3(x, y, mr.transform.position.z)));
	}
	/// <summary>
	/// Adds one crystal sprite at a given spot and counts it in crystalsTotal. The crystals list
	/// must not be empty.
	/// </summary>
	private static void GenerateCrystal(List<Texture2D> crystals, float imageX, float imageY, float pairZ)
	{
		stats.crystalsTotal++;

		Texture2D crystalTex = crystals[UnityEngine.Random.Range(0, crystals.Count)];
		Sprite crystalImage = Sprite.Create("crystal_" + crystalTex.name, Shader.Find("evnodor/Sprites/Normal"), crystalTex);
		crystalImage.transform.parent = Scene.CurrentScene.transform;
		crystalImage.HotSpotToCenter();
		// One z unit above the piece it is placed on, at 0.6 scale.
		crystalImage.transform.localPosition = new Vector3(imageX, imageY, pairZ + 1);
		crystalImage.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
		crystalImage.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		crystalImage.hitTestMap = Resources.Load("ho_crystals/" + crystalTex.name + ".png.atc", typeof(TextAsset)) as TextAsset;
		crystalImage.onMouseClick += CrystalClick;
		crystalImage.Show();
	}

	/// <summary>
	/// Collects a crystal: it counts it, may grant a hint, updates the hint fill bar and animates
	/// the crystal away before destroying it.
	/// </summary>
	private static void CrystalClick(MouseResponder mr)
	{
		AudioSystem.PlaySound ("ho/crystal_find_1");

		crystalsCount++;
		stats.crystalsFound++;
		// Example: 9 crystals carried over from a saved game plus this one make 10, so the player
		// gains a hint and the counter returns to 0.
		if (crystalsCount == CRYSTALS_FOR_HINT)
		{
			LevelController.hintsCount++;
			crystalsCount = 0;
			if (IngamePanel.instance != null)
			{
				IngamePanel.instance.textHintsCount = LevelController.hintsCount;
				IngamePanel.BlinkHintReady();
			}
		}
		// Runs on every crystal, so the bar also shows the reset to 0 after a hint is granted.
		IngamePanel.UpdateHintFillCrystals(crystalsCount, CRYSTALS_FOR_HINT);

		// Moves to a fixed screen point while shrinking to zero scale over 0.2 s.
		mr.RunAction(Actions.MoveTo.Create(0.2f, new Vector3(1350, 59, -800)));
		mr.RunAction(ScaleBy.Create(0.2f, 0));

		// The crystal is destroyed 0.3 s later, after the 0.2 s animation has finished; the null
		// check skips a crystal that is already gone.
		Scene.CurrentScene.AddTimer (.3f, delegate(Timer t2) {
			if (mr != null)
			{
				mr.Destroy();
			}
		});
	}
		
	/// <summary>
	/// Endless bob for a selected piece that runs until mr compares equal to null or the coroutine
	/// is stopped through shakeCoroutineList.
	/// </summary>
	private static IEnumerator ShakePiece(MouseResponder mr)
	{
		if (mr != null)
		{
			// The shake height is the same value as MAX_COMBO_POINTS, 20 units up and back down.
			int shakeDistance = MAX_COMBO_POINTS;
			Vector3 startPos = mr.transform.position;


			while (mr != null)
			{
				MoveBy moveUp = MoveBy.Create(0.2f, new Vector3(0, shakeDistance, 0));
				MoveBy moveDown = MoveBy.Create(0.2f, new Vector3(0, -shakeDistance, 0));
				// One up-and-down cycle takes 0.4 s.
				Repeat shakeRepeat = Repeat.Create(Sequence.Create(moveUp, moveDown), 1);
				mr.RunAction(shakeRepeat);
				// Waits exactly one cycle, so each new cycle starts as the previous one ends and
				// the piece returns to its start height.
				yield return new WaitForSeconds(0.4f);
			}
		}
	}

	/// <summary>
	/// Runs once per second for the rest of the level: it picks a random piece from pieceList and
	/// slides it to a random spot at least 700 units from every other piece with the same name.
	/// </summary>
	private static IEnumerator MoveRandomPiece(List<Sprite> pieceList)
	{
		while (true)
		{
			// With an empty list Random.Range(0, 0) returns 0, and the guard below leaves piece
			// null so that tick does nothing.
			int index = UnityEngine.Random.Range(0, pieceList.Count);
			Sprite piece = null;
			if (pieceList.Count > 0 && index < pieceList.Count)
			{
				piece = pieceList[index];
			}
			
			if (piece != null)
			{
				imageXb = UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
				imageYb = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);
				// Reads sceneGamingObjects, so FindAllToolsAtScene must have run before this
				// coroutine starts. Entries for destroyed sprites are skipped by the null check.
				foreach (Sprite sprite in sceneGamingObjects)
				{
					if (sprite != null)
					{
						if (sprite.name == piece.name)
						{
							if (sprite != piece)
							{
								// The distance is measured at each other piece's own depth, so
								// only x and y count. The spot is redrawn until it is 700 or more
								// units from each other piece with the same name.
								if (Vector3.Distance(new Vector3(imageXb, imageYb, sprite.transform.position.z), sprite.transform.position) < 700)
								{
									while (Vector3.Distance(new Vector3(imageXb, imageYb, sprite.transform.position.z), sprite.transform.position) < 700)
									{
										imageXb = UnityEngine.Random.Range(OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
										imageYb = UnityEngine.Random.Range(OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);
									}
								}
							}
							
						}
					}
				}
				// Records the target so BombShakeItems can space other pieces from it.
				piece.spriteEndPos = new Vector3(imageXb, imageYb, piece.transform.position.z);
				piece.RunAction(Actions.MoveTo.Create(0.4f, new Vector3(imageXb, imageYb, piece.transform.position.z)));
			} 
			// One relocation per second.
			yield return new WaitForSeconds(1);
		}
	}

	/// <summary>
	/// Resets all per-level state. It reloads the total score, hints and crystals from GameState,
	/// sets pairsTotal, restarts the level timer, clears scores and statistics, shows the panel,
	/// finds scene_pairs and rebuilds the 15 leaf slots.
	/// </summary>
	private static void InitValues(int pairsCount)
	{
		if (GameState.Has("score_total"))
		{
			// The stored value is turned into text and parsed again; if parsing fails, TryParse
			// writes 0.
			int.TryParse(GameState.Get("score_total", 0).ToString(), out LevelController.totalScore);
		}
		else
		{
			LevelController.totalScore = 0;
		}

		// When no key is stored, hintsCount keeps its current value instead of being reset.
		if (GameState.Has("hints_count"))
		{
			int.TryParse(GameState.Get("hints_count", 0).ToString(), out LevelController.hintsCount);
		}
		crystalsCount = 0;
		// Reset to 0 first so that a missing key gives a fresh counter.
		if (GameState.Has("crystals_count"))
		{
			int.TryParse(GameState.Get("crystals_count", 0).ToString(), out crystalsCount);
		}
		pairsTotal = pairsCount;

		// Clears stay mode from an earlier level; GeneratePairs and GenerateTripples set it again
		// afterwards.
		isStaying = false;
		
		// WinLevel destroys the timer component, and a destroyed Unity object compares equal to
		// null, so the next level adds a fresh one.
		if (levelTimer == null)
		{
			levelTimer = Scene.CurrentScene.gameObject.AddComponent<Timer>();
		}

		// Heap levels take their starting time from heapAttributes and every other mode from
		// pairsAttributes; when the timer fires, LoseLevel runs.
		if (LevelController.levelMode == LevelController.LevelMode.Heap )
		{
			levelTimer.Init(LevelController.heapAttributes.baseTime, LoseLevel);
		}
		else
		{
			levelTimer.Init(LevelController.pairsAttributes.baseTime, LoseLevel);
		}
		// Sets the combo clock to the start time, so the first match counts as a combo only if it
		// comes within COMBO_TIME of the start.
		lastPairTime = levelTimer.timeToFire;

		if (IngamePanel.instance != null)
		{
			// The panel text is written 0.1 s later, after ShowPanel below has already run.
			Scene.CurrentScene.AddTimer (0.1f, delegate(Timer t) {
				IngamePanel.instance.textCurrentScore = 0;
				IngamePanel.instance.textHintsCount = LevelController.hintsCount;
				IngamePanel.instance.textTotalScore = LevelController.totalScore;

				IngamePanel.instance.textPairsLeft = pairsTotal;
				// Formats the time as minutes and two-digit seconds: 125 s becomes "2:05".
				IngamePanel.instance.textTimeLeft = string.Format("{0}:{1:00}", (int)levelTimer.timeToFire / 60, (int)levelTimer.timeToFire % 60);
				
				IngamePanel.UpdateHintFillCrystals(crystalsCount, CRYSTALS_FOR_HINT);
			});
		}

		// Clears the level score, the match count and the combo step for the new level.
		LevelController.currentScore = 0;
		pairsFound = 0;
		comboMultiplier = 1;

		// test stats
		stats.levelScore = 0;
		stats.levelTime = 0;
		stats.crystalsFound = 0;
		stats.crystalsTotal = 0;
		stats.totalCombos = 0;
		stats.longestCombo = 0;
		stats.comboScore = 0;
		stats.hintsUsed = 0;

		// Shows the panel before the next line, which moves its level-complete text back to its
		// start position.
		ShowPanel();
		IngamePanel.instance.m_levelCompleteText.transform.position = new Vector3 (954, 1085, -900);

		// Looked up by name; FindAllToolsAtScene reads its children.
		scene_pairs = GameObject.Find ("scene_pairs");
		bombExplosionTex = Resources.Load<Texture2D>("ho_bombs/explosion_[00-39]");

		// A 5-by-3 grid of leaf slots: x 390..1535, rows at y 850, 550 and 260, all at z -500. It
		// is rebuilt here because GenerateLeaves and DragLeaf take slots out of the list and put
		// them back.
		List<Vector3> leavesList = new List<Vector3>();
		leavesList.Add (new Vector3(390, 850, -500));
		leavesList.Add (new Vector3(670, 850, -500));
		leavesList.Add (new Vector3(970, 850, -500));
		leavesList.Add (new Vector3(1245, 850, -500));
		leavesList.Add (new Vector3(1535, 850, -500));
		leavesList.Add (new Vector3(390, 550, -500));
		leavesList.Add (new Vector3(670, 550, -500));
		leavesList.Add (new Vector3(970, 550, -500));
		leavesList.Add (new Vector3(1245, 550, -500));
		leavesList.Add (new Vector3(1535, 550, -500));
		leavesList.Add (new Vector3(390, 260, -500));
		leavesList.Add (new Vector3(670, 260, -500));
		leavesList.Add (new Vector3(970, 260, -500));
		leavesList.Add (new Vector3(1245, 260, -500));
		leavesList.Add (new Vector3(1535, 260, -500));
		defaultPosForLeaves = leavesList;
	}

	/// <summary>
	/// Turns on the in-game panel and its buttons, labels and progress bar for a matching level.
	/// </summary>
	private static void ShowPanel()
	{
		UnityEngine.Debug.Log("showpanel");

		IngamePanel.Show();

		if (IngamePanel.instance != null)
		{
			IngamePanel.instance.m_skipButton.Hide();
			IngamePanel.instance.m_hintButton.Show();
			IngamePanel.instance.m_hintFill.Show();
			IngamePanel.instance.m_helpButton.Show();
			IngamePanel.instance.m_returnButton.Show();
			IngamePanel.instance.m_textCurrentScore.Show();
			IngamePanel.instance.m_textHintsCount.Show();
			IngamePanel.instance.m_textLevelNumber.Show();
			IngamePanel.instance.m_textPairsLeft.Show();
			// The time label is hidden when gameType is 0; WinLevel also uses gameType to choose
			// between a time bonus and a star score.
			if (Profiles.current.options.gameType == 0) {
				IngamePanel.instance.m_textTimeLeft.Hide();
			}
			else {
				IngamePanel.instance.m_textTimeLeft.Show();
			}
			IngamePanel.instance.m_textTotalScore.Show();
			IngamePanel.instance.m_panel4.Show();
			IngamePanel.instance.m_panel6.Show();
			IngamePanel.instance.m_panel7.Show();

			IngamePanel.instance.ProgresBarResetValue();
			IngamePanel.instance.m_labelLevelScore.Show();
			IngamePanel.instance.m_labelTotalScore.Show();
			IngamePanel.instance.m_labelMathes.Show();
			
			IngamePanel.instance.m_restartArrow.Show();
			IngamePanel.instance.progresLine.Show();
			IngamePanel.instance.m_textPairsLeft.Show();

			IngamePanel.instance.t_level_labe.Show();
			IngamePanel.instance.t_chapter_labe.Hide();
			IngamePanel.instance.t_chapterNumber_labe.Hide();
			IngamePanel.instance.CheckedHavingSWTrue();

		}
	}

	/// <summary>
	/// Final step of a win: after 1.5 s it hides the level-complete text, re-arms WinLevel and
	/// loads the end-of-level scene.
	/// </summary>
	private static IEnumerator ShowLevelCompleteMessage()
	{
		yield return new WaitForSeconds(1.5f);
		IngamePanel.instance.m_levelCompleteText.transform.localScale = new Vector3(0, 0, 0);
		// Cleared only here, so WinLevel cannot run twice while the closing animation plays.
		winLevelPending = false;
		App.LoadLevel("scene_endlevel");
	}

	/// <summary>
	/// Rebuilds sceneGamingObjects from the children of scene_pairs whose names contain "fake",
	/// "crystal", "pair" or "bomb". It is called after spawning, after a bomb click and at a win so
	/// the list matches what is on screen.
	/// </summary>
	public static void FindAllToolsAtScene()
	{
		sceneGamingObjects = new List<Sprite>();
		for (int i=0; i < scene_pairs.transform.childCount; i++) {
			// The match is by substring, so any other child whose name contains one of these words
			// is collected as well.
			if (scene_pairs.transform.GetChild(i).name.Contains("fake") 
			    || scene_pairs.transform.GetChild(i).name.Contains("crystal")
			    || scene_pairs.transform.GetChild(i).name.Contains("pair") 
			    || scene_pairs.transform.GetChild(i).name.Contains("bomb") == true) {
				
				// The list keeps each entry until the next rebuild, so an entry may refer to a
				// sprite destroyed since then; every reader checks for null.
				sceneGamingObjects.Add (scene_pairs.transform.GetChild (i).GetComponent<Sprite> ());

			}
		}
	}

	/// <summary>
	/// Closing animation for a win: it blocks input, drops every collected object off the bottom
	/// one after another, then slides in the level-complete text and starts
	/// ShowLevelCompleteMessage.
	/// </summary>
	private static IEnumerator WaitForDown () {

		Scene.CurrentScene.m_inputBlocker.Show();
		// Loops over a copy, so a rebuild of sceneGamingObjects during the waits cannot break the
		// loop.
		foreach (Sprite item  in sceneGamingObjects.ToList()) {
				yield return new WaitForSeconds (0.001f);
				if (item != null) {
					// Each object's y is mirrored below zero, so an object at y 600 moves to -600
					// in 0.5 s.
					item.RunAction(MoveTo.Create(0.5f,new Vector3(item.transform.position.x, item.transform.position.y * -1 , -900)));
				}
		}
		// Brings the level-complete text back to full scale; ShowLevelCompleteMessage shrinks it
		// to zero again before loading the next scene.
		IngamePanel.instance.m_levelCompleteText.transform.localScale = new Vector3 (1, 1, 1);
		IngamePanel.instance.m_levelCompleteText.RunAction(MoveTo.Create(0.5f, new Vector3 (954, 610, -900)));
		Scene.CurrentScene.StartCoroutine(ShowLevelCompleteMessage());
	}

	//bombsMethods
	public static void GenerateBombs(List<Texture2D> bombs, float imageX, float imageY, float pairZ)
	{
		Texture2D bombTex = bombs[UnityEngine.Random.Range(0, bombs.Count - 1)];
		// The sprite takes the bomb texture's name with no prefix; BombClick shows an explosion
		// only for the name "bomb".
		Sprite bombImage = Sprite.Create(bombTex.name, Shader.Find("evnodor/Sprites/Normal"), bombTex);
		bombImage.transform.parent = Scene.CurrentScene.transform;
		bombImage.HotSpotToCenter();
		// Depth is pairZ plus a random 0..299.
		bombImage.transform.localPosition = new Vector3(imageX, imageY,pairZ + UnityEngine.Random.Range(0,300)); 
		bombImage.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
		bombImage.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		bombImage.hitTestMap = Resources.Load("ho_bombs/" + bombTex.name + ".png.atc", typeof(TextAsset)) as TextAsset;
		bombImage.onMouseClick += BombClick;
		bombImage.Show();
	}

	/// <summary>
	/// Clicking a bomb destroys it, cancels all shakes, pulls every collected object to the bomb
	/// and scatters them again, and plays an explosion animation when the bomb's name is "bomb" and
	/// it has no children.
	/// </summary>
	private static void BombClick(MouseResponder mr)
	{
		AudioSystem.PlaySound ("ho/bomb_click");

		mr.Destroy();

		// Rebuilds the list first, so the pull and scatter use the objects on screen right now.
		FindAllToolsAtScene ();
		if (shakeCoroutineList.Count > 0)
		{
			foreach (IEnumerator shake in shakeCoroutineList)
			{
				Scene.CurrentScene.StopCoroutine(shake);
			}
			shakeCoroutineList.Clear();
		}

		// BombShakeItems reads the bomb's position as the point that everything is pulled toward.
		Scene.CurrentScene.StartCoroutine(BombShakeItems(mr));

		// Single & evaluates both sides; the explosion is made only for a bomb named exactly
		// "bomb" with no child transforms.
		if (mr.name == "bomb" & mr.transform.childCount == 0) {
	
			Sprite bombExplosionImage = Sprite.Create ("bombExplosion", Shader.Find ("evnodor/Sprites/Normal"),bombExplosionTex);

			bombExplosionImage.transform.parent =scene_pairs.transform;

			bombExplosionImage.transform.position = new Vector3 (mr.transform.position.x-317, mr.transform.position.y-286, -800);
	

			// The sheet is 6 columns by 7 rows, giving 42 frames; at 24 FPS it plays for about
			// 1.75 s.
			bombExplosionImage.colsCount = 6;
			bombExplosionImage.rowsCount = 7;
			bombExplosionImage.framesCount = 42;
			bombExplosionImage.FPS = 24f;
			bombExplosionImage.scale = new Vector2 (0.35f, 0.35f);

			AudioSystem.PlaySound ("ho/bomb_explode");

			// The explosion sprite removes itself when its animation finishes.
			bombExplosionImage.PlayAnimation (ChangeType.StartToEnd).onFinish += delegate {
				bombExplosionImage.Destroy ();
			};

		}
	}
		
	/// <summary>
	/// Bomb effect in two phases: every collected object slides to the bomb's x and y over 0.3 s,
	/// keeping its own depth, and then each one moves to a new random spot spaced MIN_DISTANCE from
	/// the target of any already-placed object with the same name.
	/// </summary>
	private static IEnumerator BombShakeItems(MouseResponder mr){
	
		foreach (Sprite item in sceneGamingObjects) {
			if (item != null) {
				// explPos is shared scratch space, rewritten for each object.
				explPos = new Vector3 (mr.transform.position.x, mr.transform.position.y, item.transform.position.z);
				item.RunAction (MoveTo.Create (0.3f, explPos));
			}
		}
		// Waits for the 0.3 s pull to finish before scattering.
		yield return new WaitForSeconds (0.3f);

		// A new list for every explosion; it collects objects as they are placed.
		newListForTools = new List<Sprite> ();

		foreach (Sprite item in sceneGamingObjects) {
			if (item != null) {
				imageXb = UnityEngine.Random.Range (OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
				imageYb = UnityEngine.Random.Range (OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);

				// Only objects already placed in this pass are checked. The first piece of a group
				// can land anywhere, and a second one is redrawn until it is 300 or more units
				// from the first one's new target.
				foreach (Sprite sprite in newListForTools) {
					if (item.name == sprite.name) {
						if (item != sprite) {
							if (Vector3.Distance (new Vector3 (imageXb, imageYb, item.transform.position.z), sprite.spriteEndPos) < MIN_DISTANCE) {
								while (Vector3.Distance (new Vector3 (imageXb, imageYb, item.transform.position.z), sprite.spriteEndPos) < MIN_DISTANCE) {
									imageXb = UnityEngine.Random.Range (OFFSET_LEFT, App.ScreenWidth - OFFSET_RIGHT);
									imageYb = UnityEngine.Random.Range (OFFSET_BOTTOM, App.ScreenHeight - OFFSET_TOP);
								}
							}
						}
					}
				}

				item.spriteEndPos = new Vector3 (imageXb, imageYb, item.transform.position.z);
				item.RunAction (MoveTo.Create (0.4f, new Vector3 (imageXb, imageYb, item.transform.position.z)));
				// Added after its target is set, so later objects with the same name are spaced
				// from this one's spriteEndPos.
				newListForTools.Add (item);
			}
		}
	}
	//leavesMethods
	public static void GenerateLeaves(List<Texture2D> leaves ,int leafNumber)
	{
		// Creates one leaf from a random texture in a random free slot. The leaves list must not
		// be empty, and at least one slot must be left.
		Texture2D tempTex = leaves[UnityEngine.Random.Range(0, leaves.Count)];
		// Appending the leaf number keeps every leaf name distinct.
		Sprite leafImage = Sprite.Create(tempTex.name + leafNumber, Shader.Find("evnodor/Sprites/Normal"), tempTex);
		leafImage.transform.parent = Scene.CurrentScene.transform;
		leafImage.HotSpotToCenter();
		// Picks any free slot; removing it below means no two leaves start in the same slot.
		int slot = UnityEngine.Random.Range(0, defaultPosForLeaves.Count);
		leafImage.transform.localPosition = defaultPosForLeaves[slot]; 
		// A new sprite's spriteEndPos is compared with zero, and if it is zero it records the slot
		// this leaf now holds; DragLeaf hands that slot back to the pool.
		if (leafImage.spriteEndPos == new Vector3 (0, 0, 0)) {
			leafImage.spriteEndPos = defaultPosForLeaves[slot]; 
		}
		defaultPosForLeaves.RemoveAt (slot);
		leafImage.transform.eulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0, 360));
		leafImage.hitTestMap = Resources.Load("ho_leaves/"+ tempTex.name + ".png.atc", typeof(TextAsset)) as TextAsset;
		leafImage.onMouseDown += DragLeaf;
		leafImage.Show();
	}
	
	/// <summary>
	/// Drag handler for leaves: on press it frees the leaf's slot, after 0.1 s the leaf follows the
	/// mouse within the spawn bounds, and on release changeLeafPos snaps it to the nearest free
	/// slot.
	/// </summary>
	public static void DragLeaf(MouseResponder mr)
	{
		
		float trackStart = levelTimer.timeToFire;
		float deltaTime = 0f;
		// The leaf's own slot goes back into the pool at once, so releasing it near where it
		// started snaps it back there.
		defaultPosForLeaves.Add (mr.spriteEndPos);
		mr.spriteEndPos = new Vector3 (0, 0, 0);
		AudioSystem.PlaySound ("ho/heap_pick", false);
		App.TrackMouse(delegate(Vector2 p1)
		               {
			deltaTime = trackStart - levelTimer.timeToFire;
			// As in HeapDown, movement starts only after 0.1 s on the level timer.
			if (deltaTime > 0.1f)
			{
				
				float x= p1.x;
				float y = p1.y;
				
				if (x < OFFSET_LEFT)
				{
					x = OFFSET_LEFT;
				}
				else if (x > App.ScreenWidth - OFFSET_RIGHT)
				{
					x = App.ScreenWidth - OFFSET_RIGHT;
				}
				
				if (y < OFFSET_BOTTOM)
				{
					y = OFFSET_BOTTOM;
				}
				else if (y > App.ScreenHeight - OFFSET_TOP)
				{
					y = App.ScreenHeight - OFFSET_TOP;
				}
				
				mr.transform.position = new Vector3(x, y, mr.transform.position.z);

			}
			
		},
		               delegate(Vector2 p2)
		               {
			AudioSystem.PlaySound ("ho/heap_put", false);
			// Snapping happens on every release; there is no click behaviour for leaves.
			changeLeafPos(mr);
			
		});
	}
	
	/// <summary>
	/// Picks the free slot nearest the leaf, moves the leaf there in 0.1 s and takes that slot out
	/// of the pool. If no slot is nearer than 2000 units, newPos stays at the zero vector.
	/// </summary>
	private static void changeLeafPos(MouseResponder mr) {
		
		// Start value for the nearest-slot search; a slot has to be nearer than this to be picked.
		float tempDistance = 2000;
		Vector3 newPos = new Vector3 ();
		
		
		foreach (Vector3 val in defaultPosForLeaves) {
			if (Vector3.Distance (mr.transform.position, val) < tempDistance) {
				tempDistance = Vector3.Distance (mr.transform.position, val);
				newPos = val;
			}
		}
		mr.spriteEndPos = newPos;
		mr.RunAction (MoveTo.Create (0.1f, newPos));
		// Vector3 equality picks the first free slot equal to the chosen position, so each slot is
		// held by at most one leaf.
		defaultPosForLeaves.Remove (mr.spriteEndPos);
	}
	/// <summary>
	/// Set by WinLevel and cleared by ShowLevelCompleteMessage. It turns repeated win checks from
	/// the departing pieces into a single win.
	/// </summary>
	private static bool winLevelPending = false;
	/// <summary>
	/// Finishes a won level: it adds the bonuses, saves progress, records the statistics, stops the
	/// level timer and the mover, and starts the closing animation. It runs at most once until
	/// ShowLevelCompleteMessage clears winLevelPending.
	/// </summary>
	public static void WinLevel()
	{
		if (!winLevelPending) 
		{
			winLevelPending = true;
			// Remaining whole seconds on the timer, used for the time bonus and the statistics.
			LevelController.lastTime = (int)levelTimer.timeToFire;

            GameState.Set("stats_hintsused", (float)stats.hintsUsed);
            // A win without hints adds 500 to the level score.
            if (stats.hintsUsed == 0) {
                LevelController.currentScore += 500;
            }

			// With gameType above 0, each remaining second is worth 50 points to both the level
			// and the total score: 90 s left adds 4500.
			if (Profiles.current.options.gameType > 0) {
				LevelController.currentScore += LevelController.lastTime * 50;
				LevelController.totalScore += LevelController.lastTime * 50;
			}
			else {
				// With gameType 0, the level score instead gets the three-star score for the
				// current level; lastLevel must parse as an integer, or int.Parse throws.
				LevelController.currentScore += LevelController.GetThreeStarsScore(int.Parse(Profiles.current.lastLevel));
			}

			LevelController.SaveMaxCompleteLevel();

			if (GameState.Has("sand_watch_count"))
			{
				GameState.Set("sand_watch_count", LevelController.sandWatchCount);
			}
			LevelController.SaveLevelScoreForStars();
			// Object.Destroy takes effect after the current frame's update, so the timer can no
			// longer fire LoseLevel, yet the levelTimer reads below in this call still work.
			UnityEngine.Object.Destroy(levelTimer);
			GameState.Set("score_total", LevelController.totalScore);
			GameState.Set("hints_count", LevelController.hintsCount);
			// Saves the crystal counter, so progress toward the next hint carries over to the
			// following level.
			GameState.Set("crystals_count", crystalsCount);
			GameState.Set("level_" + Profiles.current.lastLevel + "_completed");

			//test stats
			if (LevelController.levelMode == LevelController.LevelMode.Heap)
			{
				// Time spent is the mode's base time minus the time left: a base of 300 s with 120
				// s left gives 180.
				stats.levelTime = LevelController.heapAttributes.baseTime - (int)levelTimer.timeToFire;
			}
			else
			{
				stats.levelTime = LevelController.pairsAttributes.baseTime - (int)levelTimer.timeToFire;
			}

			stats.levelScore = LevelController.currentScore; 
			GameState.Set ("stats_levelscore", stats.levelScore);
			GameState.Set ("stats_leveltime", stats.levelTime);
			GameState.Set ("stats_crystalsfound", stats.crystalsFound);
			GameState.Set ("stats_crystalstotal", stats.crystalsTotal);
			GameState.Set ("stats_totalcombos", stats.totalCombos);
			GameState.Set ("stats_longestcombo", stats.longestCombo);
			GameState.Set ("stats_comboscore", stats.comboScore);

			UnityEngine.Debug.Log("win!");

			// Stops relocations so they do not fight the drop animation.
			if (movingCoroutine != null)
			{
				Scene.CurrentScene.StopCoroutine (movingCoroutine);
			}
			FindAllToolsAtScene ();
			// The list is rebuilt just before this, so WaitForDown drops what is on screen now.
			Scene.CurrentScene.StartCoroutine (WaitForDown());

		}


	}

	/// <summary>
	/// Matches the callback signature expected by Timer.Init and forwards to the parameterless
	/// overload.
	/// </summary>
	private static void LoseLevel(Timer timer)
	{
		LoseLevel();
	}
	/// <summary>
	/// Shows the localized time-over dialog; its callback restarts the current level.
	/// </summary>
	private static void LoseLevel()
	{
		UnityEngine.Debug.Log("Lose!");
		MessageDialog.DoShow ("message_dialog", Localization.GetString ("time_over", "common"), delegate(MessageDialog a) {
			LevelController.RestartCurrentLevel ();
		}, 14f);
	}

	/// <summary>
	/// Must be called by its owner every frame to refresh the time label. 61.7 s left shows as
	/// "1:01", since the value is truncated to whole seconds.
	/// </summary>
	public static void Update()
	{
	
		if (levelTimer != null && IngamePanel.instance != null)
		{
				IngamePanel.instance.textTimeLeft = string.Format("{0}:{1:00}", (int)levelTimer.timeToFire / 60, (int)levelTimer.timeToFire % 60);
		}
	}

	/// <summary>
	/// Scores one completed group: it adds 5 points plus a combo bonus when the match came within
	/// COMBO_TIME of the previous one, updates the statistics and the panel, and sets the caption
	/// that ShowPointsText shows 0.3 s later.
	/// </summary>
	public static void AddPoints()
	{
		int comboBonus = 0;
		// The timer counts down, so the previous value minus the current one is the number of
		// seconds since the last match.
		float delta = lastPairTime - levelTimer.timeToFire;
		lastPairTime = levelTimer.timeToFire;
		if (delta < COMBO_TIME)
		{
			UnityEngine.Debug.Log("Combo!!");
			// The multiplier is read before it is incremented. Quick matches in a row give bonuses
			// of 5, 10, 15, 20 and then 25 capped to 20, so the groups earn 10, 15, 20, 25 and 25
			// points.
			comboBonus = (int)Mathf.Round(POINTS_FOR_PAIR * comboMultiplier++);
			if (comboBonus > MAX_COMBO_POINTS)
			{
				comboBonus = MAX_COMBO_POINTS;
			}

			// stats
			stats.totalCombos++;
			stats.comboScore += comboBonus;
			// Records the multiplier after the increment, so the first combo already stores 2.
			if (comboMultiplier > stats.longestCombo) {
				stats.longestCombo = comboMultiplier;
			}

			ShowComboText ();
		
		}
		else
		{
			// A slow match resets the step, so the next quick match starts again at a bonus of 5.
			comboMultiplier = 1;
		}

		// The same amount goes to the level score and to the running total.
		LevelController.currentScore += POINTS_FOR_PAIR + comboBonus;
		LevelController.totalScore += POINTS_FOR_PAIR + comboBonus;
		if (IngamePanel.instance != null)
		{
			IngamePanel.instance.textCurrentScore = LevelController.currentScore;
			IngamePanel.instance.textTotalScore = LevelController.totalScore;
		}
		// Kept for ShowPointsText, which the click handlers call from their 0.3 s timer.
		pointsCaption = (POINTS_FOR_PAIR + comboBonus).ToString();
		IngamePanel.instance.ProgresBarAction();
	}

	/// <summary>
	/// Resets the points label to a fixed start position with the caption from AddPoints, then
	/// fades it over 1 s while it rises over 0.75 s.
	/// </summary>
	public static void ShowPointsText()
	{
		IngamePanel.instance.m_pointsText.transform.position = new Vector3(1003, 539, -900);
		IngamePanel.instance.m_pointsText.GetComponent<TextMesh>().text = pointsCaption;

		IngamePanel.instance.m_pointsText.RunAction(FadeOut.Create(1));
		IngamePanel.instance.m_pointsText.RunAction(MoveTo.Create(0.75f, new Vector3(UI.middle.x + 100, 620, -900)));
	}
	/// <summary>
	/// Called only from AddPoints's combo branch; it resets the combo label's scale and position,
	/// then fades it over 1.5 s while it rises over 1.1 s.
	/// </summary>
	public static void ShowComboText()
	{
		IngamePanel.instance.m_comboText.transform.localScale = new Vector3(0.8f, 0.8f, 1);
		IngamePanel.instance.m_comboText.transform.position = new Vector3(789, 515, -900);
		IngamePanel.instance.m_comboText.RunAction(FadeOut.Create(1.5f));
		IngamePanel.instance.m_comboText.RunAction(MoveTo.Create(1.1f, new Vector3(789, 620, -900)));
	}

	/// <summary>
	/// Returns a new texture holding the pixels of _rect, or null with a warning when the rectangle
	/// does not lie fully inside _source. The rectangle's float fields are cast to int, and
	/// GetPixels needs a source texture readable from script.
	/// </summary>
	public static Texture2D CropTexture(Texture2D _source, Rect _rect)
	{
		// Rejects negative positions or sizes and rectangles that extend past the right or top
		// edge.
		if (_rect.x < 0 || _rect.y < 0 || _rect.width < 0 || (_rect.x + _rect.width) > _source.width ||
			_rect.height < 0 || (_rect.y + _rect.height) > _source.height)
		{
			UnityEngine.Debug.LogWarning("Crop is impossible! Crop _rect should be within _source rect");
			return null;
		}
		// Copies the block of pixels, and Apply below uploads them to the new texture, so the
		// source texture is left unchanged.
		Color[] pixels = _source.GetPixels((int)_rect.x, (int)_rect.y, (int)_rect.width, (int)_rect.height);
		
		Texture2D result = new Texture2D((int)_rect.width, (int)_rect.height);
		result.SetPixels(pixels);
		result.Apply();
		
		return result;
	}
	/// <summary>
	/// Returns true when vec1 is at least MIN_DISTANCE from every point in coordsList; an empty
	/// list always passes. Callers keep redrawing a position until this returns true.
	/// </summary>
	private static bool CheckDistance(Vector3 vec1, List<Vector3> coordsList)
	{
		foreach (Vector3 vect in coordsList)
		{
			float dist = Vector3.Distance(vec1, vect);
			// A distance of exactly 0 is ignored, so a point identical to a stored one passes.
			// With MIN_DISTANCE 300, points 299 apart fail and points 300 apart pass.
			if (dist > 0 && dist < MIN_DISTANCE)
			{
				return false;
			}
		}
		return true;
	}
	//Bombs & LEaves & MEthods
	private static List<Sprite> sceneGamingObjects;
	/// <summary>
	/// Objects already placed during one BombShakeItems pass, so the next object can be spaced from
	/// their targets.
	/// </summary>
	private static List<Sprite> newListForTools;
	/// <summary>
	/// Parent object whose children FindAllToolsAtScene scans and under which the bomb explosion
	/// sprite is placed; InitValues looks it up by name.
	/// </summary>
	private static GameObject scene_pairs;

	/// <summary>
	/// Shared scratch values for the candidate target spot; both MoveRandomPiece and BombShakeItems
	/// overwrite them.
	/// </summary>
	public static int imageXb;
	public static int imageYb;

	/// <summary>
	/// Explosion sprite sheet loaded by InitValues and used by BombClick.
	/// </summary>
	private static Texture2D bombExplosionTex;
	/// <summary>
	/// Free leaf slots. InitValues refills it with 15 positions, GenerateLeaves and changeLeafPos
	/// take slots out, and DragLeaf puts a slot back when a leaf is picked up.
	/// </summary>
	private static List<Vector3> defaultPosForLeaves;
	/// <summary>
	/// Scratch position for the bomb pull, rewritten for every object in BombShakeItems.
	/// </summary>
	private static Vector3 explPos;
}
