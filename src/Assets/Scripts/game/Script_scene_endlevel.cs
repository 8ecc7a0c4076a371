/*
 * Runs the end-of-level results screen. Start clears most of the in-game panel and reads the level
 * statistics from GameState into text fields. It loads the story illustration and wires the OK
 * button to leave the scene. It then starts the progress-bar coroutine and staggers the big-star
 * pop animations. The progress value barX computed in Start drives both the bar's final frame and
 * which stars appear. The running coroutine is kept in _progresBarCoroutine so it can stop itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Script_scene_endlevel : QuestScene {
	private List<string> randomMusic = new List<string>() { "track01", "track02" };
	
	[SerializeField]	Sprite m_layerBorderHor;
	[SerializeField]	Sprite m_layerBorderVert;
	
	[SerializeField]	TextButton m_btnOk = null;

	[SerializeField]	TextMesh m_levelTime = null;
	[SerializeField]	LocalizedText m_levelTimeText = null;
	[SerializeField]	TextMesh m_levelScore = null;
	[SerializeField]	TextMesh m_bonusScore = null;
	[SerializeField]	TextMesh m_totalCombo = null;
	[SerializeField]	TextMesh m_longestCombo = null;
	[SerializeField]	TextMesh m_crystalsFound = null;
	[SerializeField]	TextMesh m_hintsUsed = null;
	[SerializeField]	TextMesh m_totalScore = null;
	[SerializeField]	TextMesh m_storyText = null;

	
	[SerializeField]	TextMesh t_timeLeftBonus = null;
	[SerializeField]	TextMesh t_timeLeftBonusLabe = null;
	[SerializeField]	TextMesh t_timeLeft = null;
	[SerializeField]	TextMesh t_noHintBonus = null;
		
	[SerializeField]	Sprite s_starOneBig;
	[SerializeField]	Sprite s_starTwoBig;
	[SerializeField]	Sprite s_starThreeBig;
	[SerializeField]	public int noHintBonus;
	
	
	/// <summary>
	/// Width handed to AlignWords when laying out the story text.
	/// </summary>
	float TEXT_ALIGN_SIZE = 1120f;
	
	/// <summary>
	/// Holds the running progress-bar enumerator, so EndLevelProgresCoroutine can pass the same
	/// reference to StopCoroutine.
	/// </summary>
	System.Collections.IEnumerator _progresBarCoroutine;
	
	public override void Awake() {
		base.Awake ();
	}
	
	int index = 0;	
	
	public override void Start() {
		base.Start ();

		// The panel is shown first and then nearly every child is hidden, so only panel4 and the
		// panel's progress line and stars stay in use on this screen.
		IngamePanel.Show();
		if ( IngamePanel.instance != null ) {
			IngamePanel.instance.m_skipButton.Hide();
			IngamePanel.instance.m_hintButton.Hide();
			IngamePanel.instance.m_hintFill.Hide();
			IngamePanel.instance.m_helpButton.Hide();
			IngamePanel.instance.m_returnButton.Hide();
			IngamePanel.instance.m_textCurrentScore.Hide();
			IngamePanel.instance.m_textHintsCount.Hide();
			IngamePanel.instance.m_textPairsLeft.Hide();
			IngamePanel.instance.m_textTimeLeft.Hide();
			IngamePanel.instance.m_textTotalScore.Hide();
			
			IngamePanel.instance.m_panel6.Hide();
			IngamePanel.instance.m_panel7.Hide();
			
			IngamePanel.instance.m_labelLevelScore.Hide();
			IngamePanel.instance.m_labelTotalScore.Hide();
			IngamePanel.instance.m_labelMathes.Hide();
			IngamePanel.instance.m_restartArrow.Hide();
			
			IngamePanel.instance.m_sandWatch.Hide();
			IngamePanel.instance.m_panel4.Show();
			
			
			// Game type 0 has no time bonus, so its label is hidden here. The value text is hidden
			// further down.
			if(Profiles.current.options.gameType == 0){
				t_timeLeftBonusLabe.GetComponent <MeshRenderer>().enabled=false;
			}
		}
		
		
		
		
		// Overrides any inspector value on every Start, so the bonus is always 500 on this screen.
		noHintBonus = 500;
		
		AudioSystem.PlayMusic("level_end");
		AudioSystem.PlaySound ("common/level_finish_1");
		
		CreateBackground ();
		
		if(Profiles.current.options.gameType == 0){
			Debug.Log("Profiles.current.options.gameType1_"+Profiles.current.options.gameType);
			t_timeLeftBonus.GetComponent <MeshRenderer>().enabled=false;
		}else{
			Debug.Log("Profiles.current.options.gameType2_"+Profiles.current.options.gameType);
		
			t_timeLeftBonus.GetComponent <MeshRenderer>().enabled=true;
			// The time bonus is 50 points per unit of lastTime, e.g. lastTime 30 displays 1500.
			t_timeLeftBonus.text = (LevelController.lastTime*50).ToString();
		}
		
		// Memory levels share one bonus story; other levels look up "level_" plus the level id in
		// the short stories table.
		if (LevelController.levelMode != LevelController.LevelMode.Memory ) {
			m_storyText.text = Localization.GetString("level_" + Profiles.current.lastLevel, "stories_short");
		} else
		{
			m_storyText.text = Localization.GetString("story_bonus_level", "common");
		}
		
		m_storyText.AlignWords(TEXT_ALIGN_SIZE);
		
		int levelTime = 0;
		// TryParse leaves levelTime at 0 if the stored value is not an integer. For example, 125
		// seconds formats as "2:05".
		int.TryParse(GameState.Get("stats_leveltime", "0").ToString(), out levelTime);
		m_levelTime.text = string.Format("{0}:{1:00}", (levelTime / 60), (levelTime % 60));

		// In game type 0 the elapsed-time value is removed and its caption hidden.
		if (Profiles.current.options.gameType == 0) {
			Destroy(m_levelTime);
			m_levelTimeText.Hide();
		}

		
		// Round-tripping through int.Parse normalises the stored score. int.Parse throws if the
		// value is not an integer string, and the same string is parsed again further down.
		string levelScore = int.Parse(GameState.Get("stats_levelscore", "0").ToString()).ToString();
		m_levelScore.text = levelScore;
		m_bonusScore.text = decimal.Parse(GameState.Get("stats_comboscore", "0").ToString()).ToString();
		m_totalCombo.text = GameState.Get("stats_totalcombos", "0").ToString();
		m_longestCombo.text = GameState.Get("stats_longestcombo", "0").ToString();
		m_crystalsFound.text = GameState.Get("stats_crystalsfound", "0").ToString() + " / " + GameState.Get("stats_crystalstotal", "0").ToString();
		int hintsused=int.Parse( GameState.Get("stats_hintsused", "0").ToString());
		m_hintsUsed.text = hintsused.ToString();
		// The no-hint bonus is only written when zero hints were used; otherwise the field keeps
		// its scene text.
		if(hintsused==0){
			t_noHintBonus.text = noHintBonus.ToString();
		}
		m_totalScore.text = decimal.Parse(GameState.Get("score_total", "0").ToString()).ToString();
		
		
		// Remaining time uses the same minutes:seconds format as the level time, e.g. 75 becomes
		// "1:15".
		t_timeLeft.GetComponent<TextMesh>().text = string.Format("{0}:{1:00}", (LevelController.lastTime / 60), (LevelController.lastTime % 60));
		
		
		
		// In the demo build, finishing level "18" marks the game complete and loads the demo
		// screen; every other case returns to the map.
		m_btnOk.onMouseClick += delegate(MouseResponder a) {
			if (Profiles.current.lastLevel == "18" && App.DEMO) {
				GameState.Set("GAME_COMPLETE");
				App.LoadLevel("demo_screen");
			}
			else {
				App.LoadScreen("scene_map");
			}
		};
		
		Texture2D illustration = null;
		// Memory levels use a shared "_MEMORY" picture; other levels load a picture named after
		// the level id.
		if ( LevelController.levelMode != LevelController.LevelMode.Memory ) {
			illustration = Resources.Load ("story_pics_small/" + Profiles.current.lastLevel) as Texture2D;
		} else  {
			illustration = Resources.Load ("story_pics_small/" + "_MEMORY") as Texture2D;
		}	
		
		Vector3 posSprites = new Vector3(0f,0f,0f);
		// A landscape image keeps the horizontal frame and a portrait or square one keeps the
		// vertical frame. The illustration is placed at the kept frame's position.
		if ( illustration.width > illustration.height ) {
			m_layerBorderVert.Hide();
			posSprites = m_layerBorderHor.transform.position; 
		}
		else {
			m_layerBorderHor.Hide();
			posSprites = m_layerBorderVert.transform.position;
		}
				
		Sprite background = Sprite.Create ("illustration", Shader.Find ("evnodor/Sprites/Normal"), illustration);
		background.transform.parent = Scene.CurrentScene.transform;
		background.HotSpotToCenter();
		// Offset by one unit on z from the frame position.
		background.transform.position = posSprites + new Vector3(0f,0f,1f);
		background.visible = true;
		background.ignoreMouse = true;
		background.opacity = 1f;
		background.Show();
		
		if ( IngamePanel.instance != null ) {
			IngamePanel.instance.textCurrentScore = int.Parse(levelScore);
		}
		
		// The level score is a fraction of the three-star score, capped at 1. For example, 3000
		// against a three-star score of 4000 gives 0.75.
		float barX = (float)int.Parse(levelScore) / LevelController.GetThreeStarsScore(int.Parse(Profiles.current.lastLevel));
		if (barX > 1f) {
			barX = 1f;
		}
		
		_progresBarCoroutine = EndLevelProgresCoroutine(barX);
		StartCoroutine(_progresBarCoroutine);
		

		// The first big star pops immediately, the second after 1 second and the third after 1.8
		// seconds. Each star appears only if barX reaches its threshold.
		if ( !s_starOneBig.visible && barX >= LevelController.needProgresForOneStar ) {
			StartCoroutine(ActionStar(s_starOneBig));
		}
		
		Scene.CurrentScene.AddTimer (1f, delegate(Timer t) {
			if ( !s_starTwoBig.visible && barX >= LevelController.needProgresForTwoStar ) {
				StartCoroutine(ActionStar(s_starTwoBig));
			}
		});
		
		Scene.CurrentScene.AddTimer (1.8f, delegate(Timer t) {
			if ( !s_starThreeBig.visible && barX >= LevelController.needProgresForThreeStar ) {
				StartCoroutine(ActionStar(s_starThreeBig));
			}
		});
	}
	
	/// <summary>
	/// Builds the level background sprite from gui/common/level_bg and parents it to the current
	/// scene. It is centred on local position 960, 555 and ignores mouse input.
	/// </summary>
	public static void CreateBackground() {
		Sprite bg = Sprite.Create("background", Shader.Find("evnodor/Sprites/Normal"), Resources.Load("gui/common/level_bg") as Texture2D);
        bg.transform.parent = Scene.CurrentScene.transform;
		bg.HotSpotToCenter();
		bg.transform.localPosition = new Vector3(960f, 555f, 0f);
		bg.visible = true;
		bg.ignoreMouse = true;
		bg.opacity = 1f;
		bg.Show();
	}
	
	IEnumerator EndLevelProgresCoroutine(float barX) {
		// The bar animates from its reset value up to a frame proportional to barX. For example,
		// 101 frames and barX 0.5 give endFrame 50.
		int endFrame = (int)((IngamePanel.instance.progresLine.framesCount  - 1) * barX);
		IngamePanel.instance.ProgresBarResetValue();
		Debug.Log("endframe = " + endFrame);
		while (IngamePanel.instance.progresLine.frame < endFrame) {
			// The percentage is taken before the increment and divided by framesCount. Each small
			// star in the panel therefore switches on once the bar passes that star's threshold.
			float currentPercent = (float)IngamePanel.instance.progresLine.frame / IngamePanel.instance.progresLine.framesCount;
			++IngamePanel.instance.progresLine.frame;
			
			if (!IngamePanel.instance.s_starOne.visible && currentPercent >= LevelController.needProgresForOneStar) {
				IngamePanel.instance.s_starOne.visible = true;
			}
			
			if (!IngamePanel.instance.s_starTwo.visible && currentPercent >= LevelController.needProgresForTwoStar) {
				IngamePanel.instance.s_starTwo.visible = true;
			}
			
			if (!IngamePanel.instance.s_starThree.visible && currentPercent >= LevelController.needProgresForThreeStar) {
				IngamePanel.instance.s_starThree.visible = true;
			}
			// Advances one frame roughly every 0.01 seconds. When endFrame is reached, the
			// coroutine stops itself through the stored reference.
			yield return new WaitForSeconds(0.01f);
			if ( IngamePanel.instance.progresLine.frame >= endFrame ) {
				StopCoroutine(_progresBarCoroutine);				
			}
		}
	}
	
	/// <summary>
	/// Pop effect: the star is shown, grows to 1.5x over 0.3 seconds after a 0.1 second pause, then
	/// shrinks back to 1x over 0.2 seconds half a second later.
	/// </summary>
	IEnumerator ActionStar (Sprite currentStar) {
		currentStar.Show ();
		yield return new WaitForSeconds(0.1f);			
		currentStar.RunAction(Actions.ScaleTo.Create (0.3f, new Vector2(1.5f, 1.5f)));
		yield return new WaitForSeconds(0.5f);
		currentStar.RunAction(Actions.ScaleTo.Create (0.2f, new Vector2(1f, 1f)));
	}
}
