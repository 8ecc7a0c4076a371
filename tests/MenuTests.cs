/*
 * Drives the start-up logos, profile management, difficulty choice, options, exit, pause and saved
 * progress through the Game harness. It checks texts, the top screen and files under the game's
 * data folder. Most tests start from Game.WithPlayer. The logo, first-start and unreadable-profile
 * tests build Game directly, and two of them pass a scene name, a flag and a data path. The
 * restart test uses one data path for two Game instances in a row, so the second sees the files
 * the first left behind.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MenuTests
	{
		[Fact]
		public void StartShowsTheLogosThenTheMainMenu()
		{
			// Clicking the publisher logo moves on to ShamanLogo, which is still on top after one
			// second and gives way to main_menu after the second.
			using (var game = new Game("publisher_logo"))
			{
				Assert.Equal("dordero_logo", Game.Get<Sprite>("m_logo").texture.name);
				game.Do("click m_logo");
				Assert.IsType<ShamanLogo>(App.screenStack.Top());
				game.Do("wait 1");
				Assert.IsType<ShamanLogo>(App.screenStack.Top());
				game.Do("wait 1");
				Assert.NotNull(GameObject.Find("main_menu"));
			}
		}

		[Fact]
		public void FirstStartTakesOnlyLettersAndDigitsAndCannotBeCancelled()
		{
			using (var game = new Game())
			{
				Assert.IsType<NewProfileScreen>(App.screenStack.Top());
				Assert.False(Game.Get<Button>("m_btnCancel").enabled);
				// "A n!n2" loses its space and "!", leaving "Ann2". The header shows the name in
				// capitals, and the profile is saved as Ann2.xml.
				game.Do("type A n!n2", "click m_btnOk");
				Assert.Equal("Ann2", Profiles.current.name);
				Assert.Equal("ANN2", Game.Text("m_playerName"));
				Assert.True(File.Exists(Path.Combine(game.data, "profiles", "Ann2.xml")));
			}
		}

		[Fact]
		public void ProfilesAreAddedRefusedDeletedAndChosen()
		{
			using (var game = Game.WithPlayer("Ann"))
			{
				// "ann" is refused because "Ann" exists, so the name check does not depend on
				// case.
				game.Do("click m_btnProfile", "click m_btnNew", "type ann", "click m_btnOk");
				Assert.Equal("A player of this name exists already.", Game.Text("m_text"));
				game.Do("click m_btnOk", "click m_btnNew", "type Bob", "click m_btnOk", "click m_btnNew", "type Cid", "click m_btnOk");
				// The first No cancels the delete. The second Delete asks again, and Yes removes
				// the selected Ann, leaving Bob and Cid, of which textZone2 then picks Cid.
				game.Do("click textZone1", "click m_btnDelete", "click m_btnNo", "click m_btnDelete");
				Assert.Equal("Do you really want to delete this player?", Game.Text("m_question"));
				game.Do("click m_btnYes", "click textZone2", "click m_btnOk");
				Assert.Equal(new[] { "Bob", "Cid" }, Profiles.GetProfileNames());
				Assert.Equal("Cid", Profiles.current.name);
				Assert.Equal("CID", Game.Text("m_playerName"));
			}
		}

		[Fact]
		public void NoMoreThanSixProfiles()
		{
			using (var game = Game.WithPlayer("P1"))
			{
				game.Do("click m_btnProfile");
				// P2 to P6 join P1 for six profiles, so the following New shows the limit message
				// instead of a name field.
				for (int i = 2; i <= 6; i++)
				{
					game.Do("click m_btnNew", "type P" + i, "click m_btnOk");
				}
				game.Do("click m_btnNew");
				Assert.Equal("There can be no more than six players.", Game.Text("m_text"));
			}
		}

		[Fact]
		public void DifficultyIsChosenBeforeTheFirstLevel()
		{
			using (var game = Game.WithPlayer())
			{
				game.Do("click m_playButton");
				Assert.IsType<ModeSelect>(App.screenStack.Top());
				// Hard sets gameType 2 and 10 hints. Level 1 then opens in Pairs mode with a base
				// time of 192, against 240 for gameType 1 in the map tests.
				game.Do("click m_checkBoxHard", "click m_buttonOK");
				Assert.Equal(2, Profiles.current.options.gameType);
				Assert.Equal(10f, GameState.Get("hints_count"));
				Assert.Equal(LevelController.LevelMode.Pairs, LevelController.levelMode);
				Assert.Equal(192, LevelController.pairsAttributes.baseTime);
				Assert.NotNull(GameObject.Find("scene_pairs"));
			}
		}

		[Fact]
		public void OptionsTakeEffectAtOnceAndEscapeRestoresThem()
		{
			using (var game = Game.WithPlayer())
			{
				// Volume, full screen and cursor changes take effect while the options screen is
				// still open; Escape puts all of them back and returns to the main menu.
				game.Do("click m_optionsButton", "drag m_knob 100 0", "drag m_knob#2 300 0");
				Assert.Equal(0.25f, AudioSystem.MusicVolume);
				Assert.Equal(0.75f, AudioSystem.SoundVolume);
				game.Do("click m_fullScreenCheckBox", "click m_customCursorCheckBox");
				Assert.True(UnityEngine.Screen.fullScreen);
				Assert.True(Cursor.visible);
				game.Do("key Escape");
				Assert.Equal(1f, AudioSystem.MusicVolume);
				Assert.False(UnityEngine.Screen.fullScreen);
				Assert.False(Cursor.visible);
				Assert.IsType<MainMenuScreen>(App.screenStack.Top());
				// This time the options are left through the difficulty screen and two OKs. The
				// music volume of 0.25 is written to Ann.xml, and very casual sets gameType 0.
				game.Do("click m_optionsButton", "drag m_sliderMusicVolume 100 0", "click m_btnDifficulty");
				Assert.IsType<ModeSelect>(App.screenStack.Top());
				game.Do("click m_checkBoxVeryCasual", "click m_buttonOK", "click m_buttonOK");
				Assert.Contains("musicVolume=\"0.25\"", File.ReadAllText(Path.Combine(game.data, "profiles", "Ann.xml")));
				Assert.Equal(0, Profiles.current.options.gameType);
			}
		}

		[Fact]
		public void PhoneOptionsHaveFourVolumesAndTheDifficulty()
		{
			// The second argument gives an options screen with a voice volume slider and an expert
			// check box. Dragging the voice knob by 200 gives 0.5, and expert stores gameType 2,
			// as hard does.
			using (var game = Game.WithPlayer("Ann", true))
			{
				game.Do("click m_optionsButton", "drag m_sliderVoiceVolume 200 0", "click m_checkBoxExpert", "click m_buttonOK");
				Assert.Equal(0.5f, AudioSystem.VoiceVolume);
				Assert.Equal(2, Profiles.current.options.gameType);
				game.Do("click m_exitButton");
				Assert.Equal("yesno_dialog_mobile", App.screenStack.Top().name);
			}
		}

		[Fact]
		public void ExitAsksThenQuits()
		{
			using (var game = Game.WithPlayer())
			{
				game.Do("click m_exitButton");
				Assert.Equal("Do you really want to quit the game?", Game.Text("m_question"));
				game.Do("click m_btnNo");
				// No leaves the game running; only Yes sets game.quit.
				Assert.False(game.quit);
				game.Do("click m_exitButton", "click m_btnYes");
				Assert.True(game.quit);
			}
		}

		[Fact]
		public void UnreadableProfilesAreReportedOneAfterAnother()
		{
			// A fresh folder under the temp path holds one file that is not well-formed XML and
			// one profile element with no attributes.
			string data = Path.Combine(Path.GetTempPath(), "shaman-tests", System.Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(data, "profiles"));
			File.WriteAllText(Path.Combine(data, "profiles", "Bad.xml"), "<profile");
			File.WriteAllText(Path.Combine(data, "profiles", "Nameless.xml"), "<profile />");
			using (var game = new Game("main_menu", false, data))
			{
				// The two broken files are reported one dialog at a time, Bad.xml first. With no
				// readable profile left, the new-profile screen follows.
				Assert.Equal("\"Bad.xml\" cannot be read: the player is lost.", Game.Text("m_text"));
				game.Do("click m_btnOk");
				Assert.Equal("\"Nameless.xml\" cannot be read: the player is lost.", Game.Text("m_text"));
				game.Do("click m_btnOk");
				Assert.IsType<NewProfileScreen>(App.screenStack.Top());
			}
		}

		[Fact]
		public void LosingTheFocusPausesTheGame()
		{
			using (var game = Game.WithPlayer())
			{
				game.Do("focus off");
				Assert.IsType<PauseScreen>(App.screenStack.Top());
				Assert.Equal("Pause", Game.Text("m_text"));
				// The pause screen sits far in front on z and takes the clicks: play does nothing
				// until focus comes back, which returns to the main menu.
				Assert.True(App.screenStack.Top().transform.position.z < -5000);
				game.Do("click m_playButton");
				Assert.IsType<PauseScreen>(App.screenStack.Top());
				game.Do("focus on");
				Assert.IsType<MainMenuScreen>(App.screenStack.Top());
			}
		}

		[Fact]
		public void ProfilesAndProgressOutliveARestart()
		{
			string data;
			// Disposing the first game ends it before the second one opens on the same folder. The
			// second game reads back the name, gameType 1, the score, a zero hint cooldown and
			// lastLevel "1".
			using (var game = Game.WithPlayer())
			{
				data = game.data;
				game.Do("click m_playButton", "click m_buttonOK");
				GameState.Set("level_1_score", 12.5f);
			}
			using (var game = new Game("main_menu", false, data))
			{
				Assert.Equal("ANN", Game.Text("m_playerName"));
				Assert.Equal(1, Profiles.current.options.gameType);
				Assert.Equal(12.5f, GameState.Get("level_1_score"));
				Assert.Equal(0f, (float)GameState.Get(IngamePanel.s_hintCooldownState));
				Assert.Equal("1", Profiles.current.lastLevel);
			}
		}

		[Fact]
		public void CreditsAreNotInTheBuild()
		{
			using (var game = Game.WithPlayer())
			{
				// The missing credits scene is only logged, and the menu still answers the next
				// click.
				game.Do("click m_creditsButton");
				Assert.Contains("Scene 'credits' couldn't be loaded", game.output.ToString());
				game.Do("click m_optionsButton");
				Assert.IsType<OptionsScreen>(App.screenStack.Top());
			}
		}
	}
}
