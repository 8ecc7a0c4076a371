/*
 * Sets up the puzzle scene. Start plays the fixed puzzle song, turns off skip use in
 * LevelController, shows the in-game panel and chooses which of its controls are visible for
 * puzzles. It then draws a background on the PERSPECTIVE layer and opens help only on the first
 * visit.
 */
using UnityEngine;
using System.Collections.Generic;
public class Script_scene_puzzle : QuestScene {

	private List<string> randomMusic;
	
	public Script_scene_puzzle() {
		randomMusic = new List<string>();
		randomMusic.Add("track01");
		randomMusic.Add("track02");
	}
	
	public override void Awake() {
			base.Awake();
	}

	public override void Start() {
		base.Start();
		AudioSystem.PlayMusic("puzzle_song");
		LevelController.useSkip = false;
		
		IngamePanel.Show();
		
		
		if (IngamePanel.instance != null) {
			IngamePanel.instance.m_hintButton.Hide();
			IngamePanel.instance.m_hintFill.Hide();
			IngamePanel.instance.m_skipButton.Show();
			IngamePanel.instance.m_textCurrentScore.Hide();
			IngamePanel.instance.m_helpButton.Show();
			IngamePanel.instance.m_textHintsCount.Show();
			IngamePanel.instance.m_returnButton.Show();
			IngamePanel.instance.m_textLevelNumber.Show();
			
			int hintsCount = 0;
			
			// A missing key leaves the count at 0. A stored value that doesn't parse as an int
			// also gives 0, because TryParse sets its out value to 0 on failure.
			if (GameState.Has("hints_count")) {
				int.TryParse(GameState.Get("hints_count", 0).ToString(), out hintsCount);
			} 
			
			Debug.Log("hints count " + hintsCount);
			
			
			// The hint count and level number are written after a 0.1 timer; the lambda captures
			// the local hintsCount read above.
			AddTimer(0.1f, 
				(timer) => {
					IngamePanel.instance.textHintsCount = hintsCount;
					IngamePanel.instance.textLevelNumber = Profiles.current.lastLevel;
				});
			
			IngamePanel.instance.m_textPairsLeft.Hide();
			IngamePanel.instance.m_textTimeLeft.Hide();
			IngamePanel.instance.m_textTotalScore.Hide();
			

			
			IngamePanel.instance.m_panel4.Hide();
			IngamePanel.instance.m_panel6.Hide();
			IngamePanel.instance.m_panel7.Show();
			
			IngamePanel.instance.m_labelLevelScore.Hide();
			IngamePanel.instance.m_labelTotalScore.Hide();
			IngamePanel.instance.m_labelMathes.Hide();
			
	
			IngamePanel.instance.m_restartArrow.Show();
			
			IngamePanel.instance.t_level_labe.Show();
			IngamePanel.instance.t_chapter_labe.Hide();
			IngamePanel.instance.t_chapterNumber_labe.Hide();
			
			IngamePanel.instance.s_starOne.Hide();
			IngamePanel.instance.s_starTwo.Hide();
			IngamePanel.instance.s_starThree.Hide();
			
			IngamePanel.instance.m_sandWatch.Hide();
			
			
		}
		
		
		CreateBackground();
		
		// The help panel is gated on the help_puzzle_shown flag: it opens only when SetIfNot
		// returns true.
		if (GameState.SetIfNot("help_puzzle_shown")) {
			IngamePanel.instance.OnHelpButton(IngamePanel.instance.m_helpButton);
		}
	}

	public static void CreateBackground() {
		
		Sprite background = Sprite.Create("background", Shader.Find("evnodor/Sprites/Normal"), Resources.Load("gui/common/BG_2_ligt") as Texture2D);
		
		background.transform.parent = Scene.CurrentScene.transform;
		background.HotSpotToCenter();
		// Unlike the memory and pairs backgrounds, this one uses the BG_2_ligt texture and is
		// moved to the PERSPECTIVE layer.
		background.gameObject.layer = LayerMask.NameToLayer("PERSPECTIVE");
		background.transform.localPosition = new Vector3(960, 555, 0);
		background.visible = true;
		background.ignoreMouse = true;
		background.opacity = 1;
		background.Show();
	}
}
