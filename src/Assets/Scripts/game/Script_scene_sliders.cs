/*
 * Sets up the sliders puzzle scene. Start configures the shared in-game panel for this mode and
 * adds a full-screen background. It then builds the sliders from the current level's slider
 * attributes and opens the help screen on the first visit. CreateBackground is static, so it can
 * be called without an instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Script_scene_sliders : QuestScene
{
    private List<String> randomMusic = new List<String>() { "track01", "track02" };

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();

        AudioSystem.PlayMusic("puzzle_song", null);

        LevelController.useSkip = false;

        IngamePanel.Show();
        
        if (IngamePanel.instance != null)
        {
            IngamePanel.instance.m_skipButton.Show();
            IngamePanel.instance.m_hintButton.Hide();
            IngamePanel.instance.m_hintFill.Hide();
            IngamePanel.instance.m_helpButton.Show();
            IngamePanel.instance.m_returnButton.Show();
            IngamePanel.instance.m_textCurrentScore.Hide();

            int hintsCount = 0;
            if (GameState.Has("hints_count"))
                int.TryParse(GameState.Get("hints_count", 0).ToString(), out hintsCount);
            IngamePanel.instance.textHintsCount = hintsCount;
            IngamePanel.instance.textLevelNumber = Profiles.current.lastLevel;
            IngamePanel.instance.m_textHintsCount.Show();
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
        }


        CreateBackground();
        AudioSystem.PlayMusic("puzzle_song", null);
        // The image group "b" and the number and piece count come from
        // LevelController.sliderAttributes, which must already hold the current level's data.
        SlidersGame.GenerateSliders("b", LevelController.sliderAttributes.number, LevelController.sliderAttributes.pieces);
                
        // The help screen is opened from code only when SetIfNot on the "help_sliders_shown" flag
        // returns true.
        if (GameState.SetIfNot("help_sliders_shown"))
        {
            IngamePanel.instance.OnHelpButton(IngamePanel.instance.m_helpButton);
        }
    }

    // static method(s)

    public static void CreateBackground()
    {
        var spr = Sprite.Create("background", Shader.Find("evnodor/Sprites/Normal"),
             Resources.Load("gui/common/level_bg") as Texture2D);
        spr.transform.parent = Scene.CurrentScene.transform;
        // Centring the hot spot first means the position below places the sprite's centre, not its
        // corner, at (960, 555) within the current scene.
        spr.HotSpotToCenter();
        spr.transform.localPosition = new Vector3(960, 555, 0);
        spr.visible = true;
        spr.ignoreMouse = true;
        spr.opacity = 1f;
        spr.Show();
    }
}
