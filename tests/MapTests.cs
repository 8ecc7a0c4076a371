/*
 * Tests the level map and the level data through the shared Game harness. Each test opens a Game
 * with a player, writes progress straight into GameState, and drives clicks, waits and pointer
 * moves. It then checks sprite frames, child counts, texts, active flags and the top of
 * App.screenStack. Progress is written before the map is opened, and the tests close and reopen
 * the map after each later change before checking it again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MapTests
	{
		// Progress as if levels 1 to last had been won with the score.
		static void Won(int last, float score)
		{
			// Levels are numbered from 1, so Won(2, 12000f) writes level_1_score and level_2_score
			// as floats and sets max_level to "2", which is stored as a string.
			for (int level = 1; level <= last; level++)
			{
				GameState.Set("level_" + level + "_score", score);
			}
			GameState.Set("max_level", last.ToString());
		}

		/// <summary>
		/// Sets both the responder's target and the mouse position to the named object, then runs
		/// one frame so hover handling sees the pointer there.
		/// </summary>
		static void Point(string name)
		{
			MouseResponder.pointerTarget = Game.Find(name);
			UnityEngine.Input.mousePosition = Game.Find(name).transform.position;
			PlayerLoop.Frame();
		}

		[Fact]
		public void ScenarioHoldsTheDemoLevelsOfAllTenModes()
		{
			using (var game = Game.WithPlayer())
			{
				var modes = new HashSet<LevelController.LevelMode>();
				// ResetLevelData runs before each load so that each level's mode comes from its
				// own data.
				for (int level = 1; level <= 18; level++)
				{
					LevelController.ResetLevelData();
					LevelController.LoadLevelData(level);
					modes.Add(LevelController.levelMode);
					Assert.True(LevelController.GetThreeStarsScore(level) > 0);
				}
				// The 18 loaded levels cover 10 distinct modes while levelsCount reports 19; for
				// level 20 the three-star score comes back as -777 rather than a positive value.
				Assert.Equal(10, modes.Count);
				Assert.Equal(19, LevelController.levelsCount);
				Assert.Equal(-777, LevelController.GetThreeStarsScore(20));
			}
		}

		[Fact]
		public void MapShowsLockedNextAndCompletedLevelsWithTheirStars()
		{
			using (var game = Game.WithPlayer())
			{
				// Levels 1 to 3 end with falling scores of 12000, 7300 and 1300 and max_level 3.
				// The map then shows frame 4 for the three completed levels, frame 3 for the next
				// level 4 and frame 2 for the locked level 5, with 3, 2 and 1 star children.
				Won(2, 12000f);
				GameState.Set("level_2_score", 7300f);
				GameState.Set("level_3_score", 1300f);
				GameState.Set("max_level", "3");
				game.Do("click m_mapButton");
				Assert.Equal(new[] { 4, 4, 4, 3, 2 }, new[] { "1", "2", "3", "4", "5" }.Select(n => Game.Get<Sprite>(n).frame));
				Assert.Equal(new[] { 3, 2, 1, 0 }, new[] { "1", "2", "3", "4" }.Select(n => Game.Find(n).transform.childCount));
				// The 6 is the sum of the star children counted above: 3 + 2 + 1 + 0.
				Assert.Equal("6/22", Game.Text("zoneProgresNum"));
				Assert.False(Game.Find("arrowPrev").activeSelf);
				Point("4");
				// Hovering level 4 moves the highlight to its x; hovering the close button parks
				// the highlight at -600.
				Assert.Equal(Game.Find("4").transform.position.x, Game.Find("s_highLight").transform.localPosition.x);
				Point("m_btnClose");
				Assert.Equal(-600f, Game.Find("s_highLight").transform.localPosition.x);
				Game.Get<Button>("arrowNext").LeftMouseClick(new Vector2());
				// On the second zone, levels 11 and 19 both show frame 2, the locked frame,
				// because max_level is still 3.
				Assert.All(new[] { "11", "19" }, n => Assert.Equal(2, Game.Get<Sprite>(n).frame));
				game.Do("wait 1");
				Assert.NotNull(Game.Find("zone_2"));
				Assert.True(Game.Find("arrowPrev").activeSelf);
				game.Do("click arrowPrev", "click m_btnClose");
				Assert.IsType<MainMenuScreen>(App.screenStack.Top());
			}
		}

		[Fact]
		public void ZoneDoorOpensAtThreeQuartersOfTheStarsAndTheDemoStopsAtZoneTwo()
		{
			using (var game = Game.WithPlayer())
			{
				// Nine levels at 12000 leave the door without a click handler, and so does adding
				// level 10 while level 5 drops to 500. Raising level 5 back to 12000 gives the
				// door frame 2 and records zone_1_complete.
				Won(9, 12000f);
				game.Do("click m_mapButton");
				Assert.Null(Game.Get<Sprite>("s_btnDoor").onMouseClick);
				GameState.Set("level_10_score", 1300f);
				GameState.Set("level_5_score", 500f);
				GameState.Set("max_level", "10");
				// With max_level 10 the reopened map needs arrowPrev to get back to the zone 1
				// door.
				game.Do("click m_btnClose", "click m_mapButton", "click arrowPrev");
				Assert.Null(Game.Get<Sprite>("s_btnDoor").onMouseClick);
				GameState.Set("level_5_score", 12000f);
				game.Do("click m_btnClose", "click m_mapButton", "click arrowPrev");
				Assert.Equal(2, Game.Get<Sprite>("s_btnDoor").frame);
				Assert.True(GameState.Has("zone_1_complete"));
				game.Do("click s_btnDoor");
				Assert.NotNull(Game.Find("zone_2"));
				// Level 11 now shows frame 3, the next-level frame seen in the first test.
				Assert.Equal(3, Game.Get<Sprite>("11").frame);
				game.Do("click arrowNext");
				Assert.NotNull(Game.Find("zone_2"));
				Assert.Null(Game.Find("zone_3"));
			}
		}

		[Fact]
		public void LevelButtonStartsTheLevelWithTheTimeOfTheDifficulty()
		{
			using (var game = Game.WithPlayer())
			{
				// Very casual gives a base time of 86400 and hides the time-left text. Once
				// gameType is set to 1 on the profile, replaying level 1 from the map gives 240,
				// one group, 6 pairs and a visible timer.
				game.Do("click m_playButton", "click m_checkBoxVeryCasual", "click m_buttonOK", "click m_btnOk");
				Assert.Equal(86400, LevelController.pairsAttributes.baseTime);
				Assert.False(Game.Find("m_textTimeLeft").activeSelf);
				game.Do("wait 5");
				// Clicking the objects of the first set from HiddenObjectTests.Sets() raises the
				// score to 5.
				HiddenObjectTests.Sets()[0].ForEach(game.Click);
				Assert.Equal("5", Game.Text("m_textCurrentScore"));
				Profiles.current.options.gameType = 1;
				game.Do("click m_menuButton", "click m_btnMainMenu", "click m_mapButton", "click 1");
				Assert.Equal("1", Profiles.current.lastLevel);
				Assert.Equal(240, LevelController.pairsAttributes.baseTime);
				Assert.Equal(new List<string> { "a" }, LevelController.pairsAttributes.groups);
				Assert.Equal(6, HOGenerator.pairsTotal);
				Assert.True(Game.Find("m_textTimeLeft").activeSelf);
			}
		}

		[Fact]
		public void PanelGivesHintsHelpRestartSandWatchAndMenu()
		{
			using (var game = Game.WithPlayer())
			{
				// Two sand watches are given up front, so the counter starts at "2" and one click
				// drops it to "1".
				GameState.Set("sand_watch_count", 2);
				game.Do("click m_playButton", "click m_buttonOK");
				Assert.Equal("Find the pairs: click two same pictures.", Game.Text("m_text"));
				game.Do("click m_btnOk");
				Assert.Equal(2, Object.FindObjectsOfType<Sprite>().Count(s => s.name == "m_hintCircle(Clone)"));
				Assert.Equal("10", Game.Text("m_textHintsCount"));
				// A hint lowers the count from 10 to 9; opening and closing the help afterwards
				// leaves it at 9.
				game.Do("wait 3", "click m_hintButton");
				Assert.Equal("9", Game.Text("m_textHintsCount"));
				game.Do("click m_helpButton", "click m_btnOk", "wait 3");
				Assert.Equal("9", Game.Text("m_textHintsCount"));
				// The remaining time is kept so the sand watch's gain can be checked: more than 18
				// seconds are added, and a restart puts the timer above 238.
				float left = HOGenerator.levelTimer.timeToFire;
				Assert.Equal("2", Game.Text("count"));
				game.Do("click m_sandWatch");
				Assert.Equal("1", Game.Text("count"));
				Assert.True(HOGenerator.levelTimer.timeToFire > left + 18f);
				game.Do("click m_returnButton", "click m_btnOk");
				Assert.True(HOGenerator.levelTimer.timeToFire > 238f);
				game.Do("click m_menuButton");
				Assert.IsType<IngameMenuScreen>(App.screenStack.Top());
				game.Do("click m_btnResume");
				Assert.IsType<Script_scene_pairs>(App.screenStack.Top());
				// With hintsCount forced to 0, the hint button writes no_hint to the game output.
				LevelController.hintsCount = 0;
				game.Do("click m_hintButton");
				Assert.Contains("no_hint", game.output.ToString());
			}
		}
	}
}
