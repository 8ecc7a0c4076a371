/*
 * Shows the story pictures and texts for the current level's chapter. Start hides the panel's
 * controls and loads the level data. From that data it picks group "a" for puzzle levels or "b"
 * for slider levels, along with a chapter number. It then loads every texture under
 * story_pics/group/chapter. The first texture is shown, and its text is displayed either at once
 * or after a congratulation dialog. Each Next click advances a shared index through the loaded
 * textures. Past the last one, the close handler loads the map screen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Script_scene_story : QuestScene
{
    [SerializeField]
    private TextMesh m_storyText;

    [SerializeField]
    private TextButton m_btnClose;

    [SerializeField]
    private TextButton m_btnNext;

    [SerializeField]
    private Sprite m_layerImage;

    [SerializeField]
    private GameContainer m_textPanel;

    private List<String> randomMusic = new List<String>() { "track01", "track02" };
    private List<Texture2D> allFiles = new List<Texture2D>();

    /// <summary>
    /// Width passed to AlignWords when the story text is wrapped.
    /// </summary>
    public float TEXT_ALIGN_SIZE = 1150f;

    private string group = string.Empty;
    private int chapter;


    /// <summary>
    /// Position in allFiles of the texture shown now. It starts at 0, the image set in Start.
    /// </summary>
    private int index;

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        base.Start();

        m_textPanel.Hide();
        m_storyText.text = string.Empty;

        IngamePanel.Show();
        
        if (IngamePanel.instance != null)
        {
        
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
            IngamePanel.instance.m_panel4.Hide();
            IngamePanel.instance.m_panel6.Hide();
            IngamePanel.instance.m_panel7.Hide();
            IngamePanel.instance.m_labelLevelScore.Hide();
            IngamePanel.instance.m_labelTotalScore.Hide();
            IngamePanel.instance.m_labelMathes.Hide();
            IngamePanel.instance.m_restartArrow.Hide();
            IngamePanel.instance.progresLine.Hide();
            IngamePanel.instance.s_starOne.Hide();
            IngamePanel.instance.s_starTwo.Hide();
            IngamePanel.instance.s_starThree.Hide();
            IngamePanel.instance.m_sandWatch.Hide();
        }

        CreateBackground();
        AudioSystem.PlayMusic("story_song", null);
        AudioSystem.PlaySound("common/level_finish_1", false);

        // lastLevel is stored as a string, and int.Parse throws if it is not numeric.
        LevelController.LoadLevelData(int.Parse(Profiles.current.lastLevel));
        if (LevelController.levelMode == LevelController.LevelMode.Puzzle)
        {
            group = "a";
            chapter = LevelController.puzzleAttributes.number;            
        }
        else if (LevelController.levelMode == LevelController.LevelMode.Sliders)
        {
            group = "b";
            chapter = LevelController.sliderAttributes.number;
        }
        // For example, a puzzle level in chapter 3 loads textures from "story_pics/a/3".
        foreach (var tex in Resources.LoadAll<Texture2D>("story_pics/" + group + "/" + chapter.ToString()))
        {
            Debug.Log("adding tex  " + tex.name);
            allFiles.Add(tex);
        }
        
        m_btnNext.onMouseClick += NextClick;
        m_btnClose.onMouseClick += CloseClick;

        // The first texture is used here and in ShowText, so at least one texture must be found.
        m_layerImage.texture = allFiles[0];

        if (GameState.Has("need_show_congrats"))
        {
            // The flag is removed before the dialog opens, so the congratulation appears only
            // once. The story text then shows from the dialog's callback.
            GameState.Remove("need_show_congrats");

            MessageDialog.DoShow("message_dialog", Localization.GetString("extra_hints", "common"), (MessageDialog mes) =>
			{
                ShowText();
            }, 10.0f);
        }
        else
        {
            ShowText();
        }
    }

    private void ShowText()
    {
        m_textPanel.Show();
        // The localization key is group, chapter and file name joined by underscores, with
        // "_small" removed. For example, a texture "intro_small" in group "a", chapter 3 gives the
        // key "a_3_intro".
        string nameFile = allFiles[0].name;
        if (nameFile.Contains("_small"))
        {
            int n = nameFile.IndexOf("_small");
            Debug.Log("n = " + n);
            nameFile = nameFile.Remove(n, 6);
            Debug.Log("str = " + nameFile);
        }

        m_storyText.text = Localization.GetString(group + "_" + chapter.ToString()+"_"+nameFile, "stories");
        m_storyText.AlignWords(TEXT_ALIGN_SIZE);
    }

    private void NextClick(MouseResponder mr)
    {
        // With three textures, the first two clicks show indices 1 and 2. The third click reaches
        // index 3, which equals Count, and closes the story.
        index++;
        if (index < allFiles.Count)
        {
            AudioSystem.PlaySound("common/open_note", false);
            m_storyText.text = Localization.GetString(group + "_" + chapter.ToString() + "_" + allFiles[index].name.Replace("_small", ""), "stories");
            m_storyText.AlignWords(TEXT_ALIGN_SIZE);
            m_layerImage.texture = allFiles[index];
        }
        else
        {
            // The close button's handler is called directly, so finishing the story behaves the
            // same as pressing close.
            m_btnClose.onMouseClick(mr);
        }
    }

    private void CloseClick(MouseResponder mr)
    {
        App.LoadScreen("scene_map");
    }

    // static method(s)

    public static void CreateBackground()
    {
        var spr = Sprite.Create("background", Shader.Find("evnodor/Sprites/Normal"),
             Resources.Load("gui/common/level_bg") as Texture2D);
        spr.transform.parent = Scene.CurrentScene.transform;
        spr.HotSpotToCenter();
        // Unlike the sliders background, this sprite goes on the "PERSPECTIVE" layer.
        spr.gameObject.layer = LayerMask.NameToLayer("PERSPECTIVE");
        spr.transform.localPosition = new Vector3(960, 555, 0);
        spr.visible = true;
        spr.ignoreMouse = true;
        spr.opacity = 1f;
        spr.Show();
    }    
}
