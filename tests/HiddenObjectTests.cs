/*
 * Tests the hidden-object levels through the player, checking the pairs-left counter, the score,
 * hints, where pieces stand, and the game state after a win or after time runs out. Each test
 * enters a level through Level, which can preset crystals and sand watches in GameState, starts
 * the level directly, waits and clicks OK. Pieces are the objects whose names begin with pair_,
 * and Sets groups them by equal name, so each set shares one name. Tests find pieces with the
 * player's click and drag commands, using Game.NameOf to name a particular copy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class HiddenObjectTests
	{
		// A player in the level, its help closed and the free hint gone; crystals and sand watches kept from earlier levels.
		static Game Level(int level, int crystals = 0, int sandWatches = 0)
		{
			Game game = Game.WithPlayer();
			// Counts of 0 or less leave the new player's stored values untouched.
			if (crystals > 0)
			{
				GameState.Set("crystals_count", crystals);
			}
			if (sandWatches > 0)
			{
				GameState.Set("sand_watch_count", sandWatches);
			}
			game.Do("click m_mapButton");
			// Starting through LevelController rather than clicking on the map lets any level
			// number be used.
			LevelController.StartLevel(level);
			game.Do("wait 1", "click m_btnOk", "wait 3");
			return game;
		}

		// The pieces to find, set by set.
		internal static List<List<GameObject>> Sets()
		{
			// GroupBy keeps the order in which each name first appears in PlayerLoop.objects, so
			// Sets()[0] is the set whose piece comes first there.
			return PlayerLoop.objects.Where(g => g.name.StartsWith("pair_")).GroupBy(g => g.name).Select(g => g.ToList()).ToList();
		}

		static void Find(Game game, IEnumerable<GameObject> set)
		{
			// ToList takes all pieces before the first click, so clicks that destroy pieces cannot
			// disturb the loop over the sequence's source.
			foreach (GameObject piece in set.ToList())
			{
				game.Click(piece);
			}
		}

		static string PairsLeft()
		{
			return Game.Text("m_textPairsLeft");
		}

		[Fact]
		public void PairsAreTakenAwayWithComboPointsAndFakesOnlyShake()
		{
			using (Game game = Level(1))
			{
				Assert.Contains(PlayerLoop.objects, g => g.name.EndsWith("_a16"));
				// A clicked fake only shakes: its x stays the same, its y is at most 20 above its
				// place, and the counter stays at 6.
				GameObject fake = PlayerLoop.objects.First(g => g.name.StartsWith("fake_"));
				Vector3 place = fake.transform.position;
				game.Click(fake);
				Assert.Equal(place.x, fake.transform.position.x);
				Assert.InRange(fake.transform.position.y - place.y, 0f, 20f);
				Assert.Equal("6", PairsLeft());
				List<GameObject> first = Sets()[0];
				// Finding the first set destroys its pieces (they compare equal to null), drops
				// the counter to 5 and scores 5; finding the next set straight after raises the
				// score to 15, 10 more for the second find.
				Find(game, first);
				Assert.True(first.All(piece => piece == null));
				Assert.Equal("5", PairsLeft());
				Assert.Equal("5", Game.Text("m_textCurrentScore"));
				Find(game, Sets()[0]);
				Assert.Equal("15", Game.Text("m_textCurrentScore"));
			}
		}

		[Fact]
		public void TenCrystalsGiveAHintAndABombScattersThePieces()
		{
			using (Game game = Level(13))
			{
				// Level 13 has ten crystal sprites, one showing the texture crystal_2. Clicking
				// all of them through LeftMouseClick gives one hint, sets m_hintFill back to frame
				// 0 and destroys every crystal.
				List<Sprite> crystals = Object.FindObjectsOfType<Sprite>().Where(s => s.name.StartsWith("crystal_")).ToList();
				Assert.Equal(10, crystals.Count);
				Assert.Contains(crystals, c => c.texture.name == "crystal_2");
				foreach (Sprite crystal in crystals)
				{
					crystal.LeftMouseClick(crystal.pos);
				}
				game.Do("wait 1");
				Assert.Equal(1, LevelController.hintsCount);
				Assert.Equal(0, Game.Get<Sprite>("m_hintFill").frame);
				Assert.True(crystals.All(c => c == null));
				// The first piece's place is kept to show that the bomb moves it; the explosion
				// animation has 42 frames and is gone two seconds later.
				Vector3 place = Sets()[0][0].transform.position;
				game.Do("click bomb");
				Assert.Equal(42, Game.Get<Sprite>("bombExplosion").framesCount);
				game.Do("wait 2");
				Assert.Null(Game.Find("bombExplosion"));
				Assert.NotEqual(place, Sets()[0][0].transform.position);
			}
		}

		[Fact]
		public void MovingPiecesMoveAbout()
		{
			using (Game game = Level(5))
			{
				List<Sprite> pieces = Sets().SelectMany(set => set).Select(piece => piece.GetComponent<Sprite>()).ToList();
				Vector3[] places = pieces.Select(piece => piece.transform.position).ToArray();
				for (int second = 0; second < 3; second++)
				{
					// Each second, any piece whose spriteEndPos changed has picked a new target,
					// and that target must lie at least 700 from every other piece of the same
					// name.
					Vector3[] ends = pieces.Select(piece => piece.spriteEndPos).ToArray();
					game.Do("wait 1");
					foreach (Sprite moved in pieces.Where((piece, i) => piece.spriteEndPos != ends[i]))
					{
						Assert.All(pieces.Where(partner => partner.name == moved.name && partner != moved), partner => Assert.True(Vector3.Distance(moved.spriteEndPos, partner.transform.position) >= 700));
					}
				}
				// NotEqual over the whole array only needs at least one piece away from its start
				// after three seconds.
				Assert.NotEqual(places, Sets().SelectMany(set => set).Select(piece => piece.transform.position).ToArray());
			}
		}

		[Fact]
		public void OnePieceOfAFoundPairStaysAndJumpsAway()
		{
			using (Game game = Level(12))
			{
				// After the third set of level 12 is found, exactly one of its pieces remains.
				// Clicking it moves it, but the counter stays at 5.
				List<GameObject> pair = Sets()[2];
				Find(game, pair);
				Assert.Equal("5", PairsLeft());
				GameObject stays = pair.Single(piece => piece != null);
				Vector3 place = stays.transform.position;
				game.Click(stays);
				Assert.NotEqual(place, stays.transform.position);
				Assert.Equal("5", PairsLeft());
			}
		}

		[Fact]
		public void LeavesAreDraggedToTheNearestFreePlace()
		{
			using (Game game = Level(14))
			{
				List<GameObject> leaves = PlayerLoop.objects.Where(g => g.name.StartsWith("leaf_")).ToList();
				Assert.Equal(4, leaves.Count);
				Vector3 from = leaves[0].transform.position;
				// The slots are a 5 x 3 grid at z -500, scanned column by column from x 390 and
				// top to bottom from y 850; the first slot that no leaf occupies is the free one.
				Vector3 free = new[] { 390, 670, 970, 1245, 1535 }.SelectMany(x => new[] { 850, 550, 260 }.Select(y => new Vector3(x, y, -500)))
					.First(slot => leaves.All(leaf => leaf.transform.position != slot));
				// Dropped 40 and 30 off the free slot, leaf 0 snaps exactly onto it.
				game.Do("drag " + Game.NameOf(leaves[0]) + " " + (free.x + 40) + " " + (free.y - 30));
				Assert.Equal(free, leaves[0].transform.position);
				// Dropped 10 to the right of leaf 0's old place, which is now vacated, leaf 1
				// snaps onto that slot.
				game.Do("drag " + Game.NameOf(leaves[1]) + " " + (from.x + 10) + " " + from.y);
				Assert.Equal(from, leaves[1].transform.position);
			}
		}

		[Fact]
		public void TriplesTriplesAndPairsHalvesAndBlackAndWhiteAreFoundByTheirSets()
		{
			foreach (int level in new[] { 2, 8, 3, 6 })
			{
				using (Game game = Level(level))
				{
					List<List<GameObject>> sets = Sets();
					string left = PairsLeft();
					// Sets tagged tripple have three pieces and all others two; only levels 2 and
					// 8 have a set of three.
					Assert.All(sets, set => Assert.Equal(set[0].tag == "tripple" ? 3 : 2, set.Count));
					Assert.Equal(level == 2 || level == 8, sets.Any(set => set.Count == 3));
					if (level == 3)
					{
						// In level 3 each set's two pieces are tagged part_0 and part_1, and the
						// first piece is 80 wide.
						Assert.All(sets, set => Assert.Equal(new[] { "part_0", "part_1" }, set.Select(piece => piece.tag)));
						Assert.Equal(80f, sets[0][0].GetComponent<Sprite>().width);
					}
					if (level == 6)
					{
						// In level 6 exactly one piece of each set uses the black-and-white
						// shader.
						Assert.All(sets, set => Assert.Single(set, piece => piece.GetComponent<Renderer>().material.shader.name == "evnodor/Sprites/Black and white"));
					}
					// Clicking all but the last piece leaves the counter unchanged; the last click
					// lowers it by one, for example from 6 to 5.
					Find(game, sets[0].Take(sets[0].Count - 1));
					Assert.Equal(left, PairsLeft());
					Find(game, sets[0].Skip(sets[0].Count - 1));
					Assert.Equal((int.Parse(left) - 1).ToString(), PairsLeft());
					// The loop condition limits this to level 8, which restarts three more times;
					// after each start, every two pieces of a set must stand at least
					// HOGenerator.MIN_DISTANCE apart.
					for (int start = 0; level == 8 && start < 3; start++)
					{
						LevelController.StartLevel(level);
						game.Do("wait 1", "click m_btnOk", "wait 3");
						Assert.All(Sets(), set => Assert.All(set.Skip(1), piece => Assert.All(set.TakeWhile(other => other != piece), other => Assert.True(Vector3.Distance(piece.transform.position, other.transform.position) >= HOGenerator.MIN_DISTANCE))));
					}
				}
			}
		}

		[Fact]
		public void BigAndSmallMatchOnlyABigWithASmall()
		{
			using (Game game = Level(11))
			{
				List<GameObject> set = Sets()[0];
				Assert.Equal(4, set.Count);
				// Every set's name begins with pair_a or pair_b. Clicking the two scale-1 pieces
				// leaves the counter at 8, while one big with one small lowers it to 7.
				Assert.All(Sets(), pieces => Assert.Matches("^pair_[ab]", pieces[0].name));
				GameObject[] big = set.Where(piece => piece.transform.localScale.x == 1f).ToArray();
				GameObject[] small = set.Where(piece => piece.transform.localScale.x == 0.5f).ToArray();
				Find(game, big);
				Assert.Equal("8", PairsLeft());
				Find(game, new[] { big[0], small[0] });
				Assert.Equal("7", PairsLeft());
			}
		}

		[Fact]
		public void HeapPiecesAreDraggedOffAndAShortPressClicks()
		{
			using (Game game = Level(9))
			{
				List<GameObject> pieces = Sets().SelectMany(set => set).ToList();
				// In level 9 all pieces start at x 960 in a heap. The loop drags the remaining
				// piece with the lowest z to x 400, 550, 700 and so on at y 300, and each drag
				// must move it off x 960, until two dragged pieces share a name.
				Assert.All(pieces, piece => Assert.Equal(960f, piece.transform.position.x));
				var off = new List<GameObject>();
				GameObject top;
				do
				{
					top = pieces.Where(piece => !off.Contains(piece)).OrderBy(piece => piece.transform.position.z).First();
					game.Do("drag " + Game.NameOf(top) + " " + (400 + 150 * off.Count) + " 300");
					Assert.NotEqual(960f, top.transform.position.x);
					off.Add(top);
				}
				while (off.Count(piece => piece.name == top.name) < 2);
				Find(game, off.Where(piece => piece.name == top.name));
				Assert.Equal("5", PairsLeft());
				// With one hint granted, pressing the hint button leaves exactly two remaining
				// pieces at local y 570.
				LevelController.hintsCount = 1;
				game.Do("click m_hintButton");
				Assert.Equal(2, pieces.Count(piece => piece != null && piece.transform.localPosition.y == 570f));
			}
		}

		[Fact]
		public void FindingAllWinsTheLevel()
		{
			using (Game game = Level(1, crystals: 4, sandWatches: 2))
			{
				// Four crystals show as frame 3 of m_hintFill. One of the two sand watches is
				// used, so its count ends at 1, while the crystal count stays at 4.
				Assert.Equal(3, Game.Get<Sprite>("m_hintFill").frame);
				game.Do("click m_sandWatch");
				foreach (List<GameObject> set in Sets())
				{
					Find(game, set);
				}
				game.Do("wait 0.5");
				// Half a second after the last find, the level-complete text stands at (954, 610,
				// -900) and every fake has dropped below y 0; two seconds later the end-level
				// screen is on top.
				Assert.Equal(new Vector3(954, 610, -900), Game.Find("m_levelCompleteText").transform.position);
				Assert.True(PlayerLoop.objects.Where(g => g.name.StartsWith("fake_")).All(fake => fake.transform.position.y < 0));
				game.Do("wait 2");
				Assert.IsType<Script_scene_endlevel>(App.screenStack.Top());
				// The expected level score is 12000 + 500 + 30 plus the stored combo score.
				// max_level is compared with the string "1" and the counts with ints, because
				// Assert.Equal compares the stored objects.
				Assert.Equal(12000 + 500 + 5 * 6 + (int)GameState.Get("stats_comboscore"), GameState.Get("stats_levelscore"));
				Assert.True(GameState.Has("level_1_completed"));
				Assert.Equal("1", GameState.Get("max_level"));
				Assert.Equal(4, GameState.Get("crystals_count"));
				Assert.Equal(1, GameState.Get("sand_watch_count"));
			}
		}

		[Fact]
		public void TimeOverRestartsTheLevel()
		{
			using (Game game = Level(1))
			{
				Find(game, Sets()[0]);
				// Waiting 236 s after one find runs out the level's time. After the two OK clicks
				// the level starts again with 6 pairs and a fresh timer above 235 s.
				game.Do("wait 236");
				Assert.Equal("Time is over! The level starts again.", Game.Text("m_text"));
				game.Do("click m_btnOk", "click m_btnOk");
				Assert.Equal("6", PairsLeft());
				Assert.True(HOGenerator.levelTimer.timeToFire > 235f);
			}
		}
	}
}
