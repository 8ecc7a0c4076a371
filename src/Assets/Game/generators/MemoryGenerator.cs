/*
 * Builds and runs a layered memory card game. GenerateMemories resets level state through
 * InitValues, then deals face textures as pairs onto stacked grids for layers 0 to 2, and only the
 * top layer starts clickable. Each card click goes to CellClick, which flips the card with two
 * shared half-turn sprites and then, after a delay, compares it with the card held in currentCell.
 * A matched pair is scored by AddPoints, flies off, unlocks the cards it covered on the layer
 * below and is destroyed; when pairsFound reaches pairsTotal, WinLevel stores scores and stats in
 * GameState and loads the end scene. The level timer is reused across levels and calls LoseLevel
 * when it runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Random = UnityEngine.Random;

using MouseHandler = System.Action<MouseResponder>;

public class MemoryGenerator
{
	/// <summary>
	/// OFFSET_LEFT and OFFSET_TOP set the grid origin used in GenerateMemories, and CARDS_PADDING
	/// is added between neighbouring columns and rows.
	/// </summary>
	public const int OFFSET_LEFT = 500;
	public const int OFFSET_RIGHT = 300;
	public const int OFFSET_BOTTOM = 200;
	public const int OFFSET_TOP = 200;
	public const float CARDS_PADDING = 30f;
	/// <summary>
	/// A pair found less than COMBO_TIME seconds after the previous one is a combo in AddPoints,
	/// worth 10 times the running multiplier, capped at MAX_COMBO_POINTS, on top of
	/// POINTS_FOR_PAIR.
	/// </summary>
	private const float COMBO_TIME = 5f;
	private const int POINTS_FOR_PAIR = 20;
	private const float POINTS_COMBO_COEFFICIENT = 0.5f;
	private const int MAX_COMBO_POINTS = 60;
	/// <summary>
	/// Largest layer number in the current level; only cells on this layer start enabled.
	/// </summary>
	public static int highestLayer = 0;
	public static int pairsTotal = 0;
	static int pairsFound = 0;
	/// <summary>
	/// Counts down in timeToFire; created once and re-initialised for every level.
	/// </summary>
	public static Timer levelTimer = null;
	/// <summary>
	/// Timer reading at the last found pair, or at level start, used by AddPoints to measure the
	/// gap between pairs.
	/// </summary>
	static float lastPairTime = 0f;
	static int comboMultiplier = 1;
	public static HOGenerator.HOStatistics stats = new HOGenerator.HOStatistics();

	
	/// <summary>
	/// One shared pair of flip sprites for all cards, moved onto whichever card is turning.
	/// </summary>
	static Sprite cardHalf1 = null;
	static Sprite cardHalf2 = null;

	/// <summary>
	/// First card of the pair being attempted, or null while no card is waiting for a partner.
	/// </summary>
	static Cell currentCell = null;
	/// <summary>
	/// Cells still on the board; matched cells are removed in CellClick.
	/// </summary>
	public static List<Cell> gameCells = new List<Cell>();
	
	static MemoryGenerator s_instance;
	public static MemoryGenerator instance
	{
		get { return s_instance; }
	}

	/// <summary>
	/// Pairs a texture with a flag that is set when its first card is dealt; it is dropped from the
	/// layer's pool when its second card is dealt.
	/// </summary>
	public class PairTexture
	{
		public Texture2D texture;
		public bool isUsed;
	}


	public static void GenerateMemories(List<int> layers)
	{
		int count = 0;

		// Each layer's pair count is half its grid: 6x5=30 cells give 15 pairs, 5x4=20 give 10,
		// and 4x3=12 give 6.
		if (layers.Contains(0))
		{
			count += 15;
		}
		if (layers.Contains(1))
		{
			count += 10;
		}
		if (layers.Contains(2))
		{
			count += 6;
		}

		// Resets scores, timer and stats before any card is built.
		InitValues(count);

		float offsetX = 0f;
		float offsetY = 0f;

		List<Texture2D> allMemTextures = new List<Texture2D>();

		gameCells.Clear();

		foreach (Texture2D tex in Resources.LoadAll<Texture2D>("ho_memories"))
		{
			allMemTextures.Add(tex);
		}

		cardHalf1 = Sprite.Create("half_1", Shader.Find("evnodor/Sprites/Normal"), Resources.Load("memory_cards/card_half_turn") as Texture2D);
		cardHalf2 = Sprite.Create("half_2", Shader.Find("evnodor/Sprites/Normal"), Resources.Load("memory_cards/card_side") as Texture2D);

		cardHalf1.visible = false;
		cardHalf2.visible = false;

		cardHalf1.transform.parent = Scene.CurrentScene.transform;
		cardHalf2.transform.parent = Scene.CurrentScene.transform;

		cardHalf1.HotSpotToCenter();
		cardHalf2.HotSpotToCenter();

		// Cards on highestLayer are the only ones enabled when dealing ends.
		highestLayer = 0;

		foreach (int layer in layers)
		{
			if (layer > highestLayer)
			{
				highestLayer = layer;
			}
		}


		foreach (int layer in layers)
		{

			// Textures are drawn without replacement from allMemTextures, so each face appears on
			// only one layer, and ho_memories must hold at least as many textures as the pairs
			// requested, for example 31 for layers 0 to 2.
			List<PairTexture> texturesForLayer = new List<PairTexture>();

			switch (layer)
			{
				case 0:
					{
						for (int i = 0; i < 15; i++)
						{
							PairTexture pairTex = new PairTexture();

							int numTexture = Random.Range(0, allMemTextures.Count);
							Texture2D tex = allMemTextures[numTexture];

							allMemTextures.Remove(tex);

							pairTex.texture = tex;
							pairTex.isUsed = false;
							texturesForLayer.Add(pairTex);
						}
					}
					break;
				case 1:
					{
						for (int i = 0; i < 10; i++)
						{
							PairTexture pairTex = new PairTexture();

							int numTexture = Random.Range(0, allMemTextures.Count);
							Texture2D tex = allMemTextures[numTexture];

							allMemTextures.Remove(tex);

							pairTex.texture = tex;
							pairTex.isUsed = false;
							texturesForLayer.Add(pairTex);
						}
					}
					break;
				case 2:
					{
						for (int i = 0; i < 6; i++)
						{
							PairTexture pairTex = new PairTexture();

							int numTexture = Random.Range(0, allMemTextures.Count);
							Texture2D tex = allMemTextures[numTexture];

							allMemTextures.Remove(tex);

							pairTex.texture = tex;
							pairTex.isUsed = false;
							texturesForLayer.Add(pairTex);
						}
					}
					break;
			}


			// Layer L is a (6-L) by (5-L) grid, one column and one row smaller than the layer
			// beneath it.
			for (int i = 0; i < 6 - layer; i++)
			{
				for (int j = 0; j < 5 - layer; j++)
				{
					Cell newCell = new Cell();
					newCell.index = new Vector2(i,j);
					
					newCell.layer = layer;

					newCell.backImage = Sprite.Create("back_" + layer + "_" + i + "_" + j, Shader.Find("evnodor/Sprites/Normal"), Resources.Load("memory_cards/card_back") as Texture2D);

					// Each texture is dealt exactly twice: the first pick sets isUsed and the
					// second pick removes it from the pool. Because the cell count is twice the
					// texture count, the pool empties on the last cell, for example 30 cells using
					// up 15 textures on layer 0.
					int numTexture = Random.Range(0, texturesForLayer.Count);
					PairTexture tx = texturesForLayer[numTexture];

					newCell.frontImage = Sprite.Create("front_" + layer + "_" + i + "_" + j, Shader.Find("evnodor/Sprites/Normal"), tx.texture);
					// Two cells match in CellClick when their texture names are equal.
					newCell.pairID = tx.texture.name;

					if (!tx.isUsed)
					{
						tx.isUsed = true;
					}
					else
					{
						texturesForLayer.Remove(tx);
					}

					newCell.backImage.transform.parent = Scene.CurrentScene.transform;
					newCell.frontImage.transform.parent = Scene.CurrentScene.transform;

					newCell.backImage.HotSpotToCenter();
					newCell.frontImage.HotSpotToCenter();

					// The half-card shift per layer places cell (i,j) of layer L roughly over the
					// corners it shares with cells (i,j) to (i+1,j+1) of layer L-1. For a card 100
					// wide, layer 1 column 0 sits at 550, between 500 and 630 for columns 0 and 1
					// of layer 0.
					offsetX = OFFSET_LEFT + i * newCell.backImage.width + layer * (newCell.backImage.width / 2f) + CARDS_PADDING * i;
					offsetY = OFFSET_TOP + j * newCell.backImage.height + layer * (newCell.backImage.height / 2f) + CARDS_PADDING * j;

					// Each layer is 100 units further along negative z, so layer 0 is at -5 and
					// layer 2 is at -205.
					newCell.backImage.transform.localPosition = new Vector3(offsetX, offsetY, -100 * layer - 5);
					newCell.frontImage.transform.localPosition = new Vector3(offsetX, offsetY, -100 * layer - 5);

					newCell.backImage.visible = true;
					newCell.frontImage.visible = false;

					newCell.backImage.Show();

					if (layer == highestLayer)
					{
						newCell.enabled = true;
					}
					else
					{
						newCell.enabled = false;
					}


					// newCell is declared inside the loop body, so each closure captures its own
					// cell.
					MouseHandler clickHandler = delegate(MouseResponder a) {
						CellClick(newCell);
					};

					newCell.backImage.onMouseClick = clickHandler;
					newCell.frontImage.onMouseClick = clickHandler;


					gameCells.Add(newCell);

				}
			}
		}

	}

	public class Cell
	{
		public Sprite frontImage;
		public Sprite backImage;
		private bool m_enabled;

		public Vector2 index = new Vector2(0,0);

		public string pairID = string.Empty;

		public int layer;

		public bool isOpened;

		/// <summary>
		/// Disabling dims the back image to half opacity and makes it ignore the mouse; the front
		/// image is left unchanged.
		/// </summary>
		public bool enabled
		{
			get
			{
				return m_enabled;
			}
			set
			{
				m_enabled = value;
				if (!value && backImage != null)
				{
					backImage.opacity = 0.5f;
					backImage.ignoreMouse = true;
				}
				else if (backImage != null)
				{
					backImage.opacity = 1f;
					backImage.ignoreMouse = false;
				}
			}
		}

		/// <summary>
		/// Shows half-turn, then side, for 0.1 s each; isOpened becomes true only after 0.2 s,
		/// which the 0.7 s wait in CellClick allows for.
		/// </summary>
		public void Open ()
		{
			if(backImage != null && cardHalf1 != null && cardHalf2 != null && frontImage != null)
			{
				backImage.visible = false;

				cardHalf1.transform.position = backImage.transform.position;

				cardHalf1.visible = true;

				AudioSystem.PlaySound("ho/activate_2");

				Scene.CurrentScene.AddTimer(0.1f,delegate(Timer t) {
	
					cardHalf1.visible = false;

					cardHalf2.transform.position = cardHalf1.transform.position;
					cardHalf2.visible = true;

					Scene.CurrentScene.AddTimer(0.1f,delegate(Timer t1) {
						cardHalf2.visible = false;

						frontImage.visible = true;
						isOpened = true;
					});
				});
			}
		}

		/// <summary>
		/// Reverses Open through side, then half-turn, and clears isOpened 0.2 s later.
		/// </summary>
		public void Close ()
		{
			if(backImage != null && cardHalf1 != null && cardHalf2 != null && frontImage != null)
			{
				frontImage.visible = false;

				cardHalf2.transform.position = frontImage.transform.position;

				cardHalf2.visible = true;

				AudioSystem.PlaySound("ho/activate_4");

				Scene.CurrentScene.AddTimer(0.1f,delegate(Timer t) {

					cardHalf2.visible = false;

					cardHalf1.transform.position = cardHalf2.transform.position;
					cardHalf1.visible = true;



					Scene.CurrentScene.AddTimer(0.1f,delegate(Timer t1) {
						cardHalf1.visible = false;
						backImage.visible = true;

						isOpened = false;
					
					
					});



				});

			}
		}

		/// <summary>
		/// Destroys only the two sprites; callers must remove the cell from gameCells themselves.
		/// </summary>
		public void Destroy ()
		{
			frontImage.Destroy();
			backImage.Destroy();
		}
	}

	public static void CellClick (Cell cell)
	{
		if (!cell.isOpened)
		{
			cell.Open();
		}

		// Every click schedules its own check 0.7 s later, after Open's animation has set
		// isOpened. The first pending check stores the cell, a repeat of the same cell closes it,
		// an equal pairID scores, and any other card closes both.
		Scene.CurrentScene.AddTimer(0.7f,delegate(Timer t) {
	
			if(currentCell == null && cell != null)
			{
				currentCell = cell;
			}
			else if (currentCell == cell && cell != null)
			{
				if(cell.isOpened)
				{
					cell.Close();
				}
				currentCell = null;
			}
			else if(currentCell != null && cell != null && currentCell != cell && currentCell.pairID == cell.pairID)
			{
				AudioSystem.PlaySound("ho/pair_find_1");
				
				pairsFound ++;

				IngamePanel.instance.textPairsLeft = pairsTotal - pairsFound;

				Debug.Log("pair " + pairsFound);
				AddPoints();


				// The held card is copied into first before currentCell is cleared, so the nested
				// timers still refer to it.
				Cell first = currentCell;
				currentCell = null;
	
				// Input stays blocked from the match until the cards are destroyed, about 0.6 s
				// later.
				Scene.CurrentScene.m_inputBlocker.Show();
				
	
				

				if(first.frontImage != null)
				{
					first.frontImage.RunAction(Actions.MoveTo.Create(0.2f,new Vector3(UI.middle.x, UI.middle.y,-800f)));
				}
				
				if(cell.frontImage != null)
				{
					cell.frontImage.RunAction(Actions.MoveTo.Create(0.2f,new Vector3(UI.middle.x, UI.middle.y,-800f)));
				}
				
				
				Scene.CurrentScene.AddTimer(0.3f,delegate(Timer t1) {
					if(first.frontImage != null)
					{
						first.frontImage.RunAction(Actions.MoveTo.Create(0.2f,new Vector3(UI.middle.x, UI.topSide + 200f,-800f)));
					}
					
					if(cell.frontImage != null)
					{
						cell.frontImage.RunAction(Actions.MoveTo.Create(0.2f,new Vector3(UI.middle.x, UI.topSide + 200f,-800f)));
					}
					
					
					// For each removed card on layer L, the cells on layer L-1 at its index and
					// one step right, down or diagonal are enabled. A single removed card is
					// enough to enable a cell.
					Scene.CurrentScene.AddTimer(0.3f,delegate(Timer t2) {
						
						foreach (Cell c in gameCells)
						{
							if (c != null && first != null && c.layer == first.layer - 1)
							{
								if (c.index == first.index || c.index == first.index + new Vector2(0,1) || c.index == first.index + new Vector2(1,0) || c.index == first.index + new Vector2(1,1))
								{
									c.enabled = true;
								}
								
							}
							if (c != null &&cell != null && c.layer == cell.layer - 1)
							{
								if (c.index == cell.index || c.index == cell.index + new Vector2(0,1) || c.index == cell.index + new Vector2(1,0) || c.index == cell.index + new Vector2(1,1))
								{
									c.enabled = true;
								}
							}
						}
						
						
						gameCells.Remove(first);
						gameCells.Remove(cell);

						if(first != null)
							first.Destroy();

						if(cell != null)
							cell.Destroy();
						
						Scene.CurrentScene.m_inputBlocker.Hide();
						
						// The win check runs only after the last pair has been destroyed.
						if(pairsFound == pairsTotal)
						{
							WinLevel();
						}
					});
					
				});
			}
			else
			{
				// On a mismatch both open cards are flipped back and the selection is cleared.
				if (cell != null && cell.isOpened)
				{
					cell.Close();
				}
				if (currentCell != null && currentCell.isOpened)
				{
					currentCell.Close();
				}

				currentCell = null;
			}
		});
	}
	
	public static void WinLevel ()
	{
		// Remaining seconds are truncated. In timed modes (gameType > 0), each second is worth 50,
		// so 42 s adds 2100 to both the current and the total score.
		LevelController.lastTime = (int)levelTimer.timeToFire;
		
		if(Profiles.current.options.gameType > 0)
		{
			LevelController.currentScore += LevelController.lastTime * 50;
			LevelController.totalScore += LevelController.lastTime * 50;
		}
		
		else
		{
			LevelController.currentScore += LevelController.GetThreeStarsScore(int.Parse(Profiles.current.lastLevel));
		}
		
		LevelController.SaveMaxCompleteLevel();
		
		IngamePanel.instance.GetCorrectCountOfSW();
		LevelController.SaveLevelScoreForStars();
		
		// Destroy takes effect at the end of the frame, so levelTimer.timeToFire is still readable
		// below; after that, Unity's null check treats the timer as null and InitValues adds a new
		// one.
		GameObject.Destroy(levelTimer);
		
		GameState.Set("score_total",LevelController.totalScore);
		GameState.Set("hints_count",LevelController.hintsCount);
		
		stats.levelScore = LevelController.currentScore;
		// Elapsed seconds: the level's base time minus the time left.
		stats.levelTime = LevelController.memoryAttributes.baseTime - (int)levelTimer.timeToFire;
		
		GameState.Set("stats_hintsused",stats.hintsUsed);
		
		// The no-hint bonus of 500 goes only to currentScore, after score_total has already been
		// stored.
		if (stats.hintsUsed == 0)
		{
			LevelController.currentScore += 500;
		}
		Debug.Log(LevelController.currentScore + "_LevelController.currentScore");
		
		stats.levelScore = LevelController.currentScore;
		
		GameState.Set("stats_levelscore",stats.levelScore);
		GameState.Set("stats_leveltime",stats.levelTime);
		GameState.Set("stats_crystalsfound",stats.crystalsFound);
		GameState.Set("stats_crystalstotal",stats.crystalsTotal);
		GameState.Set("stats_totalcombos",stats.totalCombos);
		GameState.Set("stats_longestcombo",stats.longestCombo);
		GameState.Set("stats_comboscore",stats.comboScore);
		
		
		Debug.Log("win_memory!");
		
		
		App.LoadLevel("scene_endlevel");
	}
	
	/// <summary>
	/// Overload taking the firing Timer, which it ignores, so LoseLevel can be given as the timer
	/// callback in InitValues.
	/// </summary>
	static void LoseLevel (Timer timer)
	{
		LoseLevel();
	}

	static void LoseLevel ()
	{
		Debug.Log("Lose!");
		// Confirming the time-over dialog restarts the current level.
		MessageDialog.DoShow("message_dialog", Localization.GetString("time_over", "common"), delegate(MessageDialog a) { 
			LevelController.RestartCurrentLevel();
		}, 14f);
	}

	private static void InitValues (int pairsCount)
	{
		if (GameState.Has("score_total"))
		{
			// int.TryParse sets the out value to 0 when the stored text does not parse.
			int.TryParse(GameState.Get("score_total", 0).ToString(), out LevelController.totalScore);
		}
		
		if (GameState.Has("hints_count"))
		{
			int.TryParse(GameState.Get("hints_count", 0).ToString(), out LevelController.hintsCount);
		}
		
		pairsTotal = pairsCount;
		if (levelTimer == null)
		{
			levelTimer = Scene.CurrentScene.gameObject.AddComponent<Timer>();
		}
		// Restarts the countdown from the level's base time, with LoseLevel as its callback.
		levelTimer.Init(LevelController.memoryAttributes.baseTime, LoseLevel, false);
		
		// The first pair's gap is measured from level start, so a pair found within 5 s of the
		// start already counts as a combo.
		lastPairTime = levelTimer.timeToFire;
		
		if(IngamePanel.instance != null)
		{
			// Panel texts are filled 0.1 s later. The time format shows minutes and zero-padded
			// seconds, so 125 s reads "2:05".
			Scene.CurrentScene.AddTimer(0.1f,delegate(Timer t) {
				IngamePanel.instance.textCurrentScore = 0;
				
				IngamePanel.instance.textHintsCount = LevelController.hintsCount;
				
				IngamePanel.instance.textTotalScore = LevelController.totalScore;
				
				IngamePanel.instance.textPairsLeft = pairsTotal;
				IngamePanel.instance.textTimeLeft = string.Format("{0}:{1:00}",((int)levelTimer.timeToFire/60),((int)levelTimer.timeToFire%60));
				
			});
		}

		LevelController.currentScore = 0;
		
		pairsFound = 0;
		
		comboMultiplier = 1;
		
		stats.levelScore = 0;
		stats.levelTime = 0;
		stats.crystalsFound = 0;
		stats.crystalsTotal = 0;
		stats.totalCombos = 0;
		stats.longestCombo = 0;
		stats.comboScore = 0;
		stats.hintsUsed = 0;


		ShowPanel();
	}
	
	
	static void ShowPanel()
	{
		Debug.Log("showpanel");
		IngamePanel.Show();
		
		if(IngamePanel.instance != null)
		{
			IngamePanel.instance.m_skipButton.Hide();
			IngamePanel.instance.m_hintButton.Show();
			IngamePanel.instance.m_hintFill.Hide();
			IngamePanel.instance.m_helpButton.Show();
			IngamePanel.instance.m_returnButton.Show();
			IngamePanel.instance.m_textCurrentScore.Show();
			IngamePanel.instance.m_textHintsCount.Show();
			IngamePanel.instance.m_textLevelNumber.Show();
			IngamePanel.instance.m_textPairsLeft.Show();
			
			
			// The time-left text is hidden when gameType is 0, the mode in which WinLevel gives no
			// time bonus.
			if(Profiles.current.options.gameType == 0)
			{
				IngamePanel.instance.m_textTimeLeft.Hide();
			}
			else
			{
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
	/// MemoryGenerator is a plain class, so Unity does not call this method by itself; it refreshes
	/// the clock text only when called from outside.
	/// </summary>
	public static void Update ()
	{
		if (levelTimer != null && IngamePanel.instance != null)
		{
			IngamePanel.instance.textTimeLeft = string.Format("{0}:{1:00}",((int)levelTimer.timeToFire/60),((int)levelTimer.timeToFire%60));
	
		}
	}

	public static void AddPoints ()
	{
		int comboScore = 0;		
		
		// The timer counts down, so the previous reading minus the current one is the number of
		// seconds since the last pair.
		float delta = lastPairTime - levelTimer.timeToFire;
		
		lastPairTime = levelTimer.timeToFire;
		
		if(delta < COMBO_TIME)
		{
			stats.totalCombos ++;
			
			// The multiplier is read before it is incremented: successive combos give 10, 20, 30
			// and so on, and from the seventh on they are capped at 60.
			comboScore = (int)Mathf.Round(10f * comboMultiplier ++);
			
			if(comboScore > MAX_COMBO_POINTS)
			{
				comboScore = MAX_COMBO_POINTS;
			}
			
			stats.comboScore += comboScore;
			
			// longestCombo records the multiplier after its increment, so a first combo already
			// stores 2.
			if(comboMultiplier > stats.longestCombo)
			{
				stats.longestCombo = comboMultiplier;
			}
		}
		
		else
		{
			// A slow pair earns no combo points and resets the chain.
			comboMultiplier = 1;
		}
		

		
		Debug.Log("adding bonus "+comboScore);
		// Every pair adds 20 plus any combo points to both the current and the total score.
		LevelController.currentScore += POINTS_FOR_PAIR + comboScore;
		LevelController.totalScore += POINTS_FOR_PAIR + comboScore;
		
		if(IngamePanel.instance != null)
		{
			IngamePanel.instance.textCurrentScore = LevelController.currentScore;
			IngamePanel.instance.textTotalScore = LevelController.totalScore;
		}
		
		IngamePanel.instance.ProgresBarAction();

	}
}
