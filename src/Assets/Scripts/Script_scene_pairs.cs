/*
 * Sets up the pair-finding scenes. Start draws the shared background, plays a randomly chosen
 * track and shows the last level number. It then lets LevelController.levelMode choose which
 * HOGenerator routine builds the board, and finally opens help. DoUpdate forwards every frame to
 * HOGenerator.Update, so the generator drives the board once Start has built it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
public class Script_scene_pairs : QuestScene {
	
	private List<string> randomMusic;
	
	public Script_scene_pairs() {
		// This has the same weighting as the memory scene: three track01 and four track02 among
		// seven entries, picked uniformly in Start.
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
		AudioSystem.PlayMusic(randomMusic[UnityEngine.Random.Range(0, randomMusic.Count)], randomMusic);
		IngamePanel.instance.textLevelNumber = Profiles.current.lastLevel;
		
		// Each mode reads its counts from LevelController.pairsAttributes, except Heap, which
		// reads heapAttributes. A mode with no case here builds no board, yet the help panel below
		// still opens.
		switch (LevelController.levelMode) {
		case LevelController.LevelMode.Pairs:
			HOGenerator.GeneratePairs(LevelController.pairsAttributes.groups, LevelController.pairsAttributes.fakeCount, LevelController.pairsAttributes.pairsCount, LevelController.pairsAttributes.isMoving, LevelController.pairsAttributes.isStaying, LevelController.pairsAttributes.createBombs, LevelController.pairsAttributes.countOfBombs, LevelController.pairsAttributes.createLeaves, LevelController.pairsAttributes.countOfLeaves);
			break;
		case LevelController.LevelMode.Tripples:
			HOGenerator.GenerateTripples(LevelController.pairsAttributes.groups, LevelController.pairsAttributes.fakeCount, LevelController.pairsAttributes.pairsCount, LevelController.pairsAttributes.isMoving, LevelController.pairsAttributes.isStaying, LevelController.pairsAttributes.createBombs, LevelController.pairsAttributes.countOfBombs, LevelController.pairsAttributes.createLeaves, LevelController.pairsAttributes.countOfLeaves);
			break;
		case LevelController.LevelMode.TripplesPairs:
			// Unlike Pairs and Tripples, this call and the BigSmall one pass no isStaying flag.
			HOGenerator.GenerateTripplePairs(LevelController.pairsAttributes.groups, LevelController.pairsAttributes.fakeCount, LevelController.pairsAttributes.pairsCount, LevelController.pairsAttributes.isMoving, LevelController.pairsAttributes.createBombs, LevelController.pairsAttributes.countOfBombs, LevelController.pairsAttributes.createLeaves, LevelController.pairsAttributes.countOfLeaves);
			break;
		case LevelController.LevelMode.Halfs:
			// Halfs receives only groups, fakeCount, pairsCount and isMoving, so bomb and leaf
			// settings have no effect in this mode.
			HOGenerator.GenerateHalfs(LevelController.pairsAttributes.groups, LevelController.pairsAttributes.fakeCount, LevelController.pairsAttributes.pairsCount, LevelController.pairsAttributes.isMoving);
			break;
		case LevelController.LevelMode.BlackWhite:
			// BlackWhite gets just the three counts; movement, bombs and leaves are not passed.
			HOGenerator.GenerateBlackWhite(LevelController.pairsAttributes.groups, LevelController.pairsAttributes.fakeCount, LevelController.pairsAttributes.pairsCount);
			break;
		case LevelController.LevelMode.Heap:
			// Heap passes isDouble and isBW from its own attribute set and takes no fake count.
			HOGenerator.GenerateHeap(LevelController.heapAttributes.groups, LevelController.heapAttributes.pairsCount, LevelController.heapAttributes.isDouble, LevelController.heapAttributes.isBW);
			break;
		case LevelController.LevelMode.BigSmall:
			HOGenerator.GenerateBigSmall(LevelController.pairsAttributes.groups, LevelController.pairsAttributes.fakeCount, LevelController.pairsAttributes.pairsCount, LevelController.pairsAttributes.isMoving, LevelController.pairsAttributes.createBombs, LevelController.pairsAttributes.countOfBombs, LevelController.pairsAttributes.createLeaves, LevelController.pairsAttributes.countOfLeaves);
			break;
		}
		
		IngamePanel.instance.OnHelpButton(IngamePanel.instance.m_helpButton);
	}
	
	public override void DoUpdate (float timeDelta) {
		base.DoUpdate(timeDelta);
		HOGenerator.Update();
	}

	public static void CreateBackground() {
		
		// The sprite is centred on its hot spot, placed at (960, 555) in the current scene and set
		// to ignore the mouse, so clicks reach the board.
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
