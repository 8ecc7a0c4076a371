/*
 * Plays the bonus levels (memory cards, sliding strips, the puzzle) and the story and end-of-level
 * screens. Level gives a player the wanted hints and sand watches, opens the map, starts a level
 * and closes its help. Turn and TurnAllPairs click card backs chosen by pair ID from
 * MemoryGenerator.gameCells, then wait for a match to leave. The tests check generator cells,
 * GameState values, screen texts and the top screen after each step.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MiniGameTests
	{
		// A player with the hints (and the sand watches, if any) in the level, its help closed.
		static Game Level(int level, int hints = 0, int sandWatches = 0)
		{
			Game game = Game.WithPlayer();
			// hints_count is always written, even as 0, while sand_watch_count is only written for
			// a positive count.
			GameState.Set("hints_count", hints);
			if (sandWatches > 0)
			{
				GameState.Set("sand_watch_count", sandWatches);
			}
			game.Do("click m_mapButton");
			LevelController.StartLevel(level);
			game.Do("wait 1", "click m_btnOk");
			return game;
		}

		// Turns two cards, and waits until a found pair has flown away.
		static void Turn(Game game, MemoryGenerator.Cell first, MemoryGenerator.Cell second)
		{
			game.Click(first.backImage.gameObject);
			game.Click(second.backImage.gameObject);
			// The 0.3-second wait is how long these tests allow a matched pair to leave the table.
			game.Do("wait 0.3");
		}

		// Turns every pair still on the table.
		static void TurnAllPairs(Game game)
		{
			// The first and last cell of each pair-ID group are turned together, one group after
			// another.
			foreach (IGrouping<string, MemoryGenerator.Cell> pair in MemoryGenerator.gameCells.GroupBy(c => c.pairID).ToList())
			{
				Turn(game, pair.First(), pair.Last());
			}
		}

		[Fact]
		public void MemoryCardsTurnMatchFlyAwayAndWin()
		{
			using (Game game = Level(12))
			{
				// Level 12 is started and level 4 is started over it, giving 30 cards in 15 pairs.
				LevelController.StartLevel(4);
				game.Do("wait 1", "click m_btnOk");
				List<MemoryGenerator.Cell> cells = MemoryGenerator.gameCells.ToList();
				Assert.Equal(30, cells.Count);
				MemoryGenerator.Cell a = cells[0];
				MemoryGenerator.Cell other = cells.First(c => c.pairID != a.pairID);
				// A mismatch leaves the card closed with its back showing and 15 pairs left. After
				// five seconds, matching card a with its partner scores 20, removes its front
				// image and leaves 14 pairs.
				Turn(game, a, other);
				Assert.False(a.isOpened);
				Assert.True(a.backImage.visible);
				Assert.Equal("15", Game.Text("m_textPairsLeft"));
				game.Do("wait 5");
				Turn(game, a, cells.Last(c => c.pairID == a.pairID));
				Assert.Equal("20", Game.Text("m_textCurrentScore"));
				Assert.True(a.frontImage == null);
				Assert.Equal("14", Game.Text("m_textPairsLeft"));
				// One forced hint shows two hint circles.
				LevelController.hintsCount = 1;
				game.Do("click m_hintButton");
				Assert.Equal(2, Object.FindObjectsOfType<Sprite>().Count(s => s.name == "m_hintCircle(Clone)"));
				Assert.All(MemoryGenerator.gameCells, c => Assert.NotEqual(570f, c.backImage.transform.position.y));
				TurnAllPairs(game);
				game.Do("wait 1");
				// Clearing the table ends on the end-level screen, which shows the memory
				// illustration and story and records one hint used.
				Assert.IsType<Script_scene_endlevel>(App.screenStack.Top());
				Assert.Equal("_MEMORY", Game.Get<Sprite>("illustration").texture.name);
				Assert.Equal("A bonus level: the cards of the old shaman.", Game.Text("m_storyText"));
				Assert.Equal(1, GameState.Get("stats_hintsused"));
			}
		}

		[Fact]
		public void ReplayingAMemoryLevelAwardsSandWatchesByTheNewScore()
		{
			using (Game game = Level(4, sandWatches: 3))
			{
				// The level already holds a score of 14590 and 3 earned watches. Replaying at
				// gameType 1 after waiting 170 seconds leaves both level_4_count_of_get_SW and
				// sand_watch_count 2 lower: 3 becomes 1 for each.
				GameState.Set("level_4_score", 14590f);
				GameState.Set("level_4_count_of_get_SW", 3);
				Profiles.current.options.gameType = 1;
				game.Do("wait 170");
				TurnAllPairs(game);
				game.Do("wait 1");
				Assert.Equal(1, GameState.Get("level_4_count_of_get_SW"));
				Assert.Equal(1f, GameState.Get("sand_watch_count"));
			}
		}

		[Fact]
		public void MemoryLayersBelowOpenWhenTheCardsOverThemGo()
		{
			using (Game game = Level(18))
			{
				List<MemoryGenerator.Cell> cells = MemoryGenerator.gameCells.ToList();
				// Level 18 holds 62 cards in three layers of 30, 20 and 12, in the order their
				// layers first appear.
				Assert.Equal(new[] { 30, 20, 12 }, cells.GroupBy(c => c.layer).Select(g => g.Count()));
				Assert.Contains(cells, c => c.pairID == "memory32");
				Assert.NotEqual(cells[28].pairID, cells[29].pairID);
				MemoryGenerator.Cell under = cells.First(c => c.layer == 1);
				// A layer-1 card starts at half opacity and ignores clicks. Once the layer-2 card
				// with the same index is matched away, it is enabled at full opacity.
				Assert.Equal(0.5f, under.backImage.opacity);
				game.Click(under.backImage.gameObject);
				Assert.False(under.isOpened);
				MemoryGenerator.Cell over = cells.First(c => c.layer == 2 && c.index == under.index);
				Turn(game, over, cells.Last(c => c.layer == 2 && c.pairID == over.pairID));
				Assert.True(under.enabled);
				Assert.Equal(1f, under.backImage.opacity);
			}
		}

		[Fact]
		public void MemoryTimeOverRestartsTheLevel()
		{
			using (Game game = Level(4))
			{
				// Running out the 300 seconds shows the time-over message. Two OKs restart the
				// level with 15 pairs, and the clock reads 4:59.
				game.Do("wait 300");
				Assert.Equal("Time is over! The level starts again.", Game.Text("m_text"));
				game.Do("click m_btnOk", "click m_btnOk");
				Assert.Equal("15", Game.Text("m_textPairsLeft"));
				Assert.Equal("4:59", Game.Text("m_textTimeLeft"));
			}
		}

		[Fact]
		public void SlidersGlueInOrderAndWinAHint()
		{
			using (Game game = Level(7))
			{
				// The 15 strips are 80 wide and start out of order. Strip p belongs at x = 300 +
				// 80 * p, so strip 2 goes to 460. Only strips not yet in place are dragged, at y
				// 560.
				List<GameObject> strips = Enumerable.Range(0, 15).Select(p => Game.Find("slider_" + p)).ToList();
				Assert.Equal(80f, strips[0].GetComponent<Sprite>().width);
				Assert.NotEqual(strips.Select(s => s.transform.position.x), strips.OrderBy(s => s.transform.position.x).Select(s => s.transform.position.x));
				for (int p = 0; p < 15; p++)
				{
					if (strips[p].transform.position.x != 300 + 80 * p)
					{
						game.Do("drag " + strips[p].name + " " + (300 + 80 * p) + " 560");
						Assert.Equal(300f + 80 * p, strips[p].transform.position.x);
					}
				}
				// Finishing the strips adds one hint, opens the story scene and stores a level
				// score of 3.
				Assert.Equal(1f, GameState.Get("hints_count"));
				Assert.IsType<Script_scene_story>(Scene.CurrentScene);
				Assert.Equal("Well done! You win one more hint.", Game.Text("m_text"));
				Assert.Equal(3f, GameState.Get("level_7_score"));
			}
		}

		[Fact]
		public void PuzzleShowsItsPanelAndSkipLeadsToTheStory()
		{
			using (Game game = Level(10, 2))
			{
				// The puzzle panel shows the skip button instead of the hint button.
				Assert.Equal("BG_2_ligt", Game.Get<Sprite>("background").texture.name);
				Assert.True(Game.Find("m_skipButton").activeSelf);
				Assert.False(Game.Find("m_hintButton").activeSelf);
				Assert.Equal("2", Game.Text("m_textHintsCount"));
				// Starting level 10 again puts the puzzle screen on top after a second's wait.
				LevelController.StartLevel(10);
				game.Do("wait 1");
				Assert.IsType<Script_scene_puzzle>(App.screenStack.Top());
				// Skipping costs one hint (2 becomes 1), stores a score of 1 and opens the story.
				game.Do("click m_skipButton");
				Assert.IsType<Script_scene_story>(App.screenStack.Top());
				Assert.Equal(1, GameState.Get("hints_count"));
				Assert.Equal(1f, GameState.Get("level_10_score"));
			}
		}

		[Fact]
		public void StoryTurnsItsPagesThenOpensTheMap()
		{
			using (Game game = Level(10, 1))
			{
				// The story has two pages, each with its own text and layer image, and the second
				// m_btnNext opens the map.
				game.Do("click m_skipButton");
				Assert.Equal("The old shaman gathers the herbs of the valley.", Game.Text("m_storyText"));
				Assert.Equal("1", Game.Get<Sprite>("m_layerImage").texture.name);
				game.Do("click m_btnNext");
				Assert.Equal("A storm comes down from the mountains.", Game.Text("m_storyText"));
				Assert.Equal("2", Game.Get<Sprite>("m_layerImage").texture.name);
				game.Do("click m_btnNext");
				Assert.IsType<script_scene_map>(App.screenStack.Top());
			}
		}

		[Fact]
		public void EndOfLevelShowsTheStatisticsAndStarsThenTheMap()
		{
			using (Game game = Game.WithPlayer())
			{
				game.Do("click m_mapButton");
				Profiles.current.lastLevel = "2";
				LevelController.levelMode = LevelController.LevelMode.Tripples;
				LevelController.lastTime = 125;
				// The statistics are written straight into GameState before the end-level screen
				// loads. The level time of 75 seconds shows as 1:15, and lastTime 125 shows as
				// 2:05.
				foreach (KeyValuePair<string, object> stat in new Dictionary<string, object> { { "stats_leveltime", 75 }, { "stats_levelscore", 7300 }, { "stats_comboscore", 40 }, { "stats_totalcombos", 3 }, { "stats_longestcombo", 2 }, { "stats_crystalsfound", 1 }, { "stats_crystalstotal", 3 }, { "stats_hintsused", 1f }, { "score_total", 9000 } })
				{
					GameState.Set(stat.Key, stat.Value);
				}
				App.LoadLevel("scene_endlevel");
				game.Do("wait 2");
				Assert.Equal(new[] { "1:15", "7300", "40", "3", "2", "1 / 3", "1", "9000", "2:05", "6250", "The shaman's hut." },
					new[] { "m_levelTime", "m_levelScore", "m_bonusScore", "m_totalCombo", "m_longestCombo", "m_crystalsFound", "m_hintsUsed", "m_totalScore", "t_timeLeft", "t_timeLeftBonus", "m_storyText" }.Select(Game.Text));
				Assert.Equal("", Game.Text("t_noHintBonus"));
				Assert.Equal(Game.Find("m_layerBorderHor").transform.position + new Vector3(0, 0, 1), Game.Find("illustration").transform.position);
				// A score of 7300 on level 2 lights the first two big stars but not the third.
				Assert.Equal(new[] { true, true, false }, new[] { "s_starOneBig", "s_starTwoBig", "s_starThreeBig" }.Select(star => Game.Find(star).activeSelf));
				Assert.Equal(60, Game.Get<Sprite>("progresLine").frame);
				game.Do("click m_btnOk");
				Assert.IsType<script_scene_map>(App.screenStack.Top());
				// After level 18, OK tries to load demo_screen, which is only logged as missing,
				// and GAME_COMPLETE is recorded.
				Profiles.current.lastLevel = "18";
				App.LoadLevel("scene_endlevel");
				game.Do("wait 1", "click m_btnOk");
				Assert.Contains("Scene 'demo_screen' couldn't be loaded", game.output.ToString());
				Assert.True(GameState.Has("GAME_COMPLETE"));
			}
		}
	}
}
