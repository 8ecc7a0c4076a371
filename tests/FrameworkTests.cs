using System;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class FrameworkTests
	{
		[Fact]
		public void StringTablesSkipCommentsAndStopAtALineWithoutValue()
		{
			var table = new StringTable();
			// The bracketed line and the lines starting with ';' or '#' give no keys, spaces
			// around '=' are dropped, and the escaped \n becomes a real line break; keys keeps the
			// two entries in file order.
			table.Parse("[splash]\n; logos\nlogo1 = a.png\n# note\nmessage=two\\nlines\n");
			Assert.Equal(new[] { "logo1", "message" }, table.keys);
			Assert.Equal("a.png", table["logo1"]);
			Assert.Equal("two\nlines", table["message"]);
			// A key that is not in the table gives null rather than throwing.
			Assert.Null(table["logo2"]);
			var broken = new StringTable();
			// The line logo2 has no '=', so Parse throws FormatException; the next assert shows
			// that entries before it stay parsed and logo3 after it is never read.
			Assert.Throws<FormatException>(() => broken.Parse("logo1=a.png\nlogo2\nlogo3=c.png"));
			Assert.Equal(new[] { "logo1" }, broken.keys);
			using (var game = Game.WithPlayer())
			{
				// Localization returns an unknown key as itself.
				Assert.Equal("no_such_key", Localization.GetString("no_such_key", "help"));
			}
		}

		[Fact]
		public void TimersFireOnceCanBeRearmedByTheirHandlerAndWaitWhileFrozen()
		{
			using (var game = Game.WithPlayer())
			{
				Screen screen = App.screenStack.Top();
				int fired = 0;
				// On its first firing the handler rearms its own timer by setting timeToFire
				// again, so within 0.5 s it fires twice (at 0.1 s, then 0.1 s later) and no more;
				// once spent, the timer reference compares equal to null.
				Timer timer = screen.AddTimer(0.1f, t =>
				{
					if (++fired == 1)
					{
						t.timeToFire = 0.1f;
					}
				});
				game.Do("wait 0.5");
				Assert.Equal(2, fired);
				Assert.True(timer == null);
				// While the screen is frozen, a new timer does not advance, so fired stays at 2
				// through 0.5 s; after UnFreeze it fires once in the next 0.5 s.
				screen.Freeze();
				screen.AddTimer(0.1f, t => fired++);
				game.Do("wait 0.5");
				Assert.Equal(2, fired);
				screen.UnFreeze();
				game.Do("wait 0.5");
				Assert.Equal(3, fired);
			}
		}

		[Fact]
		public void TheNearestPictureTakesTheClickUnlessABlockerOrAnotherScreenStandsInFront()
		{
			using (var game = Game.WithPlayer())
			{
				var picture = new Texture2D(100, 100);
				int near = 0;
				int far = 0;
				// Both sprites share one 100 x 100 texture. Front has the lower z and counts as
				// nearer: the click at 560 550 goes to front, while the click at 520 550 and the
				// click on back by name go to back, which gives near 1 and far 2.
				Sprite back = Sprite.Create("back", Shader.Find("evnodor/Sprites/Normal"), picture);
				Sprite front = Sprite.Create("front", Shader.Find("evnodor/Sprites/Normal"), picture);
				back.transform.position = new Vector3(500, 500, -10);
				front.transform.position = new Vector3(550, 500, -20);
				back.onMouseClick += r => far++;
				front.onMouseClick += r => near++;
				game.Do("click 560 550", "click 520 550", "click back");
				Assert.Equal(new[] { 1, 2 }, new[] { near, far });
				// With ignoreMouse set, front lets the click at 560 550 through to back.
				front.ignoreMouse = true;
				game.Do("click 560 550");
				Assert.Equal(3, far);
				// While the input blocker is shown, neither the picture nor the options button
				// gets the click, and the main menu stays on top.
				App.screenStack.Top().m_inputBlocker.Show();
				game.Do("click 520 550", "click m_optionsButton");
				Assert.Equal(3, far);
				Assert.IsType<MainMenuScreen>(App.screenStack.Top());
				App.screenStack.Top().m_inputBlocker.Hide();
				// Once the profiles screen is in front, the main menu's options button beneath it
				// cannot be clicked, and the player reports it as out of the mouse's reach
				// instead.
				game.Do("click m_btnProfile", "click m_optionsButton");
				Assert.IsType<ProfilesScreen>(App.screenStack.Top());
				Assert.Contains("m_optionsButton is out of the mouse's reach", game.output.ToString());
			}
		}

		[Fact]
		public void ActionsRunTogetherAndOneAfterAnother()
		{
			using (var game = Game.WithPlayer())
			{
				Sprite sprite = Sprite.Create("moving", Shader.Find("evnodor/Sprites/Normal"), null);
				sprite.transform.position = new Vector3(100, 100, 0);
				sprite.opacity = 0.4f;
				// Three actions run on one sprite at once: a move up 20 then down 20 (0.2 s each)
				// repeated twice, a scale to 2 over 0.5 s, and a fade-out over 0.5 s.
				sprite.RunAction(Actions.Repeat.Create(Actions.Sequence.Create(Actions.MoveBy.Create(0.2f, new Vector3(0, 20, 0)), Actions.MoveBy.Create(0.2f, new Vector3(0, -20, 0))), 2));
				sprite.RunAction(Actions.ScaleTo.Create(0.5f, 2f));
				sprite.RunAction(Actions.FadeOut.Create(0.5f));
				for (int frame = 0; frame < 10; frame++)
				{
					PlayerLoop.Frame();
				}
				// After ten frames the asserts expect y 120, so the first move up has just
				// finished, and opacity 0.6, even though opacity was set to 0.4 before the fade
				// began.
				Assert.Equal(120f, sprite.transform.position.y, 3);
				Assert.Equal(0.6f, sprite.opacity, 3);
				// After another 0.5 s every action is done: the two up-and-down rounds end back at
				// (100, 100, 0), the scale is 2 on x and y with z left at 1, and opacity is 0.
				game.Do("wait 0.5");
				Assert.Equal(new Vector3(100, 100, 0), sprite.transform.position);
				Assert.Equal(new Vector3(2, 2, 1), sprite.transform.localScale);
				Assert.Equal(0f, sprite.opacity);
			}
		}

		[Fact]
		public void LosingTheFocusInALevelFreezesThePanelOnce()
		{
			using (var game = Game.WithPlayer())
			{
				// Opens the map, clicks the object named 1 and then OK to enter a level, and then
				// takes the focus away.
				game.Do("click m_mapButton", "click 1", "click m_btnOk", "focus off");
				Assert.True(IngamePanel.instance.frozen);
				Assert.True(Game.Get<Button>("m_hintButton").frozen);
				Assert.IsType<PauseScreen>(App.screenStack.Top());
				// Regaining the focus unfreezes the hint button and removes the pause screen,
				// which leaves the level's screen on top.
				game.Do("focus on");
				Assert.False(Game.Get<Button>("m_hintButton").frozen);
				Assert.IsType<Script_scene_pairs>(App.screenStack.Top());
			}
		}
	}
}
