/*
 * Sets up the memory level scene. Start places a full-screen background, plays one track picked at
 * random from a weighted list, shows the last level number, builds the memory layout from
 * LevelController.memoryAttributes.layers and opens the help panel. After that, DoUpdate hands
 * each frame to MemoryGenerator.Update.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class Script_scene_memory : QuestScene {
	
	private List<string> randomMusic;
	
	public Script_scene_memory() {
		// Seven entries, three track01 and four track02, so a uniform pick chooses track02 four
		// times in seven.
		randomMusic = new List<string>();
		randomMusic.Add("track01");
		randomMusic.Add("track02");
		randomMusic.Add("track02");
		randomMusic.Add("track01");
		randomMusic.Add("track01");
		randomMusic.Add("track02");
		randomMusic.Add("track02");
	}
	
	public override void Awake() {
		base.Awake();
	}

	public override void Start() {
		base.Start();
		
		CreateBackground();
		// The int overload of Random.Range excludes its upper bound, so the index runs from 0 to
		// Count - 1.
		AudioSystem.PlayMusic(randomMusic[UnityEngine.Random.Range(0, randomMusic.Count)], randomMusic);
		
		IngamePanel.instance.textLevelNumber = Profiles.current.lastLevel;
		MemoryGenerator.GenerateMemories(LevelController.memoryAttributes.layers);
		
		IngamePanel.instance.OnHelpButton(IngamePanel.instance.m_helpButton);
	}

	public override void DoUpdate (float timeDelta) {
		base.DoUpdate(timeDelta);
		MemoryGenerator.Update();
	}

	public static void CreateBackground() {
		Sprite background = Sprite.Create("background", Shader.Find("evnodor/Sprites/Normal"), Resources.Load("gui/common/level_bg") as Texture2D);
		background.transform.parent = Scene.CurrentScene.transform;
		background.HotSpotToCenter();
		background.transform.localPosition = new Vector3(960, 555, 0);
		background.visible = true;
		background.ignoreMouse = true;
		background.opacity = 1;
		background.Show();
	}

}
