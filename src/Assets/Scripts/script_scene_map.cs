/*
 * Runs the level-select map. Thirteen zone prefabs are loaded, and one zone at a time is
 * instantiated under the zones object as a set of level buttons named by level number. Start reads
 * max_level and opens the zone that contains it. It then builds stars, button handlers and the
 * door state in that order, because UnblockNextZone counts the star objects that
 * ShowStarsOverButton adds. All these steps share _currentZoneNum, _currentLevelNum and
 * _currentZone. The arrows step through zones, and the door either advances to the next zone or,
 * in zone 13, opens the credits.
 */
using UnityEngine;
public class script_scene_map : Screen {
	
	[SerializeField] Button m_btnClose;
	[SerializeField] Button arrowNext;
	[SerializeField] Button arrowPrev;
	[SerializeField] GameObject zones;
	[SerializeField] GameObject star;
	
	[SerializeField] Vector2 Size = new Vector2(1920, 1080);
	protected bool m_enabled = true;
	
	private GameObject _currentZone;
	[SerializeField] LocalizedText zoneProgresNum;
	[SerializeField] Sprite s_btnDoor;
	[SerializeField] Sprite s_highLight;
	
	private int _currentZoneNum;
	private int _currentLevelNum;
	private bool _uCanGoToNextZone;
	
	public const int OFFSET_LEFT = 300;
	public const int OFFSET_RIGHT = 300;
	public const int OFFSET_BOTTOM = 250;
	public const int OFFSET_TOP = 200;
	
	/// <summary>
	/// These are local offsets for the three star objects placed as children of a level button:
	/// left, top and right.
	/// </summary>
	private Vector3 posStarOne = new Vector3(-40, 75, 0);
	private Vector3 posStarTwo = new Vector3(0, 95, 0);
	private Vector3 posStarThree = new Vector3(40, 75, 0);
	
	private GameObject[] zonePrefabs;
	
	public override void Start() {
		base.Start();
		transform.localPosition = new Vector3(0.0f, 0f, -1500.0f);
		AudioSystem.PlayMusic("music_map");
		AudioSystem.PlaySound("map/map_open");
		// Marking zone 0 complete lets zone 1 pass the previous-zone check in AddMessageToButtons,
		// so its next level can be opened on a fresh profile.
		if (!GameState.Has("zone_0_complete")) {
			GameState.Set("zone_0_complete");
		}
		
		LoadIngamePanel();
		
		GameObject menu = GameObject.Find("main_menu");
		// Index i holds map/zone_(i + 1), so CreateZone reads zonePrefabs[zoneNum - 1] and only
		// zone numbers 1 to 13 are valid.
		zonePrefabs = new GameObject[13];
		for (int i = 0; i < 13; i++) {
			zonePrefabs[i] = Resources.Load("map/zone_" + (i + 1)) as GameObject;
		}
		// max_level has to be read before GoToMaxCompleteLevel, which chooses the zone from it.
		GetMaxCompleteLevel();
		
		if (menu) {
			menu.transform.position = new Vector3(menu.transform.position.x, menu.transform.position.y, menu.transform.position.z + 1000f);
		}
		
		m_btnClose.onMouseClick += (x) =>
		{
			AudioSystem.PlaySound("map/map_close");
			App.LoadLevel("main_menu");
		};

		arrowNext.onMouseClick += (x) =>
		{
			AudioSystem.PlaySound("map/map_scroll");
			NextZone();
		};

		arrowPrev.onMouseClick += (x) =>
		{
			AudioSystem.PlaySound("map/map_scroll");
			PrevZone();
		};
		
		GoToMaxCompleteLevel();
		
		UnblockNextZone();
		ShowHidePrevArrow();
		
	}
	
	public void ButtonLoadLevel(MouseResponder mrb) {
		// The button's name is its level number. It is stored as lastLevel and parsed to start the
		// level, so a name that isn't an integer throws here.
		Profiles.current.lastLevel = mrb.name;
		LevelController.StartLevel(int.Parse(mrb.name));
		IngamePanel.instance.s_starOne.transform.localPosition = new Vector3(IngamePanel.instance.s_starOne.transform.localPosition.x, IngamePanel.instance.s_starOne.transform.localPosition.y, -30);
		IngamePanel.instance.s_starTwo.transform.localPosition = new Vector3(IngamePanel.instance.s_starTwo.transform.localPosition.x, IngamePanel.instance.s_starTwo.transform.localPosition.y, -30);
		IngamePanel.instance.s_starThree.transform.localPosition = new Vector3(IngamePanel.instance.s_starThree.transform.localPosition.x, IngamePanel.instance.s_starThree.transform.localPosition.y, -30);
	}
	
	public void AddMessageToButtons (int levelNum) {
		// This works on the first child of zones, which is the current zone only once any
		// destroyed zone has been removed. NextZone and PrevZone therefore call it through a 0.1
		// timer, since Unity's Destroy takes effect at the end of the frame.
		for (int i = 0; i < zones.transform.GetChild(0).childCount; i++) {
			Sprite tmpSprite = zones.transform.GetChild(0).transform.GetChild(i).GetComponent<Sprite>();
			// The default is frame 2; a button with star children gets click and hover handlers
			// and frame 4.
			tmpSprite.frame = 2;
			if (zones.transform.GetChild(0).transform.GetChild(i).transform.childCount != 0) {
				tmpSprite.onMouseClick = ButtonLoadLevel;
				tmpSprite.onMouseEnter = MouseEntered;
				tmpSprite.onMouseLeave = MouseExit;
				tmpSprite.frame = 4;
			}
			// The button named one past the max level also becomes clickable, with frame 3, but
			// only when the previous zone's complete flag is set. For example, with max_level 9,
			// the button named 10 unlocks once the zone before its own is marked complete.
			if ((levelNum + 1) == int.Parse(zones.transform.GetChild(0).transform.GetChild(i).name) && GameState.Has("zone_" + (_currentZoneNum - 1) + "_complete")) {
				Debug.Log(_currentZoneNum);
				Debug.Log(int.Parse(zones.transform.GetChild(0).transform.GetChild(i).name));
				tmpSprite = zones.transform.GetChild(0).transform.GetChild(i).GetComponent<Sprite>();
				tmpSprite.onMouseClick = ButtonLoadLevel;
				tmpSprite.onMouseEnter = MouseEntered;
				tmpSprite.onMouseLeave = MouseExit;
				tmpSprite.frame = 3;
			}
			tmpSprite.Show();
		}
	}
	
	private void GetMaxCompleteLevel() {
		// A stored value that fails to parse leaves _currentLevelNum at 0, which maps to zone 1.
		if (GameState.Has("max_level")) {
			int.TryParse(GameState.Get("max_level", 0).ToString(), out _currentLevelNum);
		} else {
			_currentLevelNum = 0;
		}
	}
	
	private void GoToMaxCompleteLevel () {
		// This runs only while no zone exists, so it acts once, from Start.
		if (_currentZone == null) {
			Debug.Log(_currentLevelNum);
			// The max level maps to a zone by fixed ranges: 0-9 zone 1, 10-18 zone 2, 19-23 zone
			// 3, 24-32 zone 4, 33-40 zone 5, 41-45 zone 6, 46-52 zone 7, 53-58 zone 8, 59-64 zone
			// 9, 65-70 zone 10, 71-77 zone 11, 78-85 zone 12 and 86-91 zone 13. For example,
			// max_level 25 opens zone 4.
			switch (_currentLevelNum) {
			case 0:
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
			case 6:
			case 7:
			case 8:
			case 9: {
				_currentZoneNum = 1;
				CreateZone(1);
				ShowStarsOverButton();
				AddMessageToButtons(_currentLevelNum);
				break;
			}
			case 10:
			case 11:
			case 12:
			case 13:
			case 14:
			case 15:
			case 16:
			case 17:
			case 18: {
				_currentZoneNum = 2;
				CreateZone(2);
				ShowStarsOverButton();
				AddMessageToButtons(_currentLevelNum);
				break;
			}
			case 19:
			case 20:
			case 21:
			case 22:
			case 23: {
				_currentZoneNum = 3;
				CreateZone(3);
				ShowStarsOverButton();
				AddMessageToButtons(_currentLevelNum);
				break;
			}
			case 24:
			case 25:
			case 26:
			case 27:
			case 28:
			case 29:
			case 30:
			case 31:
			case 32: {
				_currentZoneNum = 4;
				CreateZone(4);
				ShowStarsOverButton();
				AddMessageToButtons(_currentLevelNum);
				break;
			}
			case 33:
			case 34:
			case 35:
			case 36:
			case 37:
			case 38:
			case 39:
			case 40: {
				_currentZoneNum = 5;
				CreateZone(5);
				ShowStarsOverButton();
				AddMessageToButtons(_currentLevelNum);
				break;
			}
			case 41:
			case 42:
			case 43:
			case 44:
			case 45: {
				_currentZoneNum = 6;
				CreateZone(6);
				ShowStarsOverButton();
				AddMessageToButtons(_currentLevelNum);
				break;
			}
			case 46:
			case 47:
			case 48:
			case 49:
			case 50:
			case 51:
			case 52: {
				_currentZoneNum = 7;
				CreateZone(7);
				ShowStarsOverButton();
				AddMessageToButtons(_currentLevelNum);
				break;
			}
			case 53:
			case 54:
			case 55:
			case 56:
			case 57:
			case 58: {
				_currentZoneNum = 8;
				CreateZone(8);
				ShowStarsOverButton();
				AddMessageToButtons(_currentLevelNum);
				break;
			}
			case 59:
			case 60:
			case 61:
			case 62:
			case 63:
			case 64: {
				_currentZoneNum = 9;
				CreateZone(9);
				ShowStarsOverButton();
				AddMessageToButtons(_currentLevelNum);
				break;
			}
			case 65:
			case 66:
			case 67:
			case 68:
			case 69:
			case 70: {
				_currentZoneNum = 10;
				CreateZone(10);
				ShowStarsOverButton();
				AddMessageToButtons(_currentLevelNum);
				break;
			}
			case 71:
			case 72:
			case 73:
			case 74:
			case 75:
			case 76:
			case 77: {
				_currentZoneNum = 11;
				CreateZone(11);
				ShowStarsOverButton();
				AddMessageToButtons(_currentLevelNum);
				break;
			}
			case 78:
			case 79:
			case 80:
			case 81:
			case 82:
			case 83:
			case 84:
			case 85: {
				_currentZoneNum = 12;
				CreateZone(12);
				ShowStarsOverButton();
				AddMessageToButtons(_currentLevelNum);
				break;
			}
			case 86:
			case 87:
			case 88:
			case 89:
			case 90:
			case 91: {
				_currentZoneNum = 13;
				CreateZone(13);
				ShowStarsOverButton();
				AddMessageToButtons(_currentLevelNum);
				break;
			}
			// Any value outside 0-91, negatives included, falls back to zone 13.
			default: {
				_currentZoneNum = 13;
				CreateZone(13);
				ShowStarsOverButton();
				AddMessageToButtons(_currentLevelNum);
				break;
			}
			}
		}
	}
		
	private void CreateZone (int zoneNum) {
		if (_currentZone != null) {
			// Destroy is deferred to the end of the frame, so until then the old zone stays a
			// child of zones, ahead of the new one.
			Destroy(_currentZone);
			
		} 
		_currentZone = Instantiate(zonePrefabs[zoneNum - 1]) as GameObject;
		_currentZone.transform.parent = zones.transform;
		_currentZone.transform.localPosition = new Vector3(-4, 16, -120);
		_currentZone.name = "zone_" + zoneNum;
		
		for (int i = 0; i < _currentZone.transform.childCount; i++) {
			_currentZone.transform.GetChild(i).GetComponent<Sprite>().frame = 2;
		}
		
		// The chapter label is updated after a 0.1 timer on the top screen, and only if the label
		// exists.
		App.screenStack.Top().AddTimer(0.1f, 
			(t) => {
				if (IngamePanel.instance.t_chapterNumber_labe != null) {
					IngamePanel.instance.t_chapterNumber_labe.GetComponent<TextMesh>().text = zoneNum.ToString();
				}
			});
	}
	
	private void ShowStarsOverButton () {

		Transform currentZone = null;
		Transform currentLevelBtn = null;
		int currentLevelNum = 0;
		float levelScore = 0;
		float threeStarsScore = 0;

		// This walks every child of zones, which can include a zone whose Destroy is still
		// pending; any stars added to that zone go away with it.
		for (int i = 0; i < zones.transform.childCount; i++) {
			currentZone = zones.transform.GetChild(i);
			
			for (int j = 0; j < currentZone.childCount; j++) {
				currentLevelBtn = currentZone.transform.GetChild(j);
				currentLevelNum = int.Parse(currentLevelBtn.name);
				
				if (GameState.Has("level_" + currentLevelNum + "_score")) {
					float.TryParse(GameState.Get("level_" + currentLevelNum + "_score", 0).ToString(), out levelScore);
					
					threeStarsScore = LevelController.GetThreeStarsScore(currentLevelNum);
					
					// Progress is the saved score divided by the three-star score. For example,
					// 750 against 1000 gives 0.75, which is tested against each threshold in turn,
					// so a button gets up to three star children. A three-star score of 0 gives
					// infinity for a positive score, which passes every threshold, or NaN for a
					// zero score, which passes none.
					float progress = levelScore / threeStarsScore;
					
					if (progress >= LevelController.needProgresForOneStar) {
						GameObject tmpStar = Instantiate(star) as GameObject;
						tmpStar.transform.parent = currentLevelBtn;
						tmpStar.name = "StarOne";
						tmpStar.transform.localPosition = posStarOne;
					} 
					if (progress >= LevelController.needProgresForTwoStar) {
						GameObject tmpStar = Instantiate(star) as GameObject;
						tmpStar.transform.parent = currentLevelBtn;
						tmpStar.name = "StarTwo";
						tmpStar.transform.localPosition = posStarTwo;
					}
					if (progress >= LevelController.needProgresForThreeStar) {
						GameObject tmpStar = Instantiate(star) as GameObject;
						tmpStar.transform.parent = currentLevelBtn;
						tmpStar.name = "StarThree";
						tmpStar.transform.localPosition = posStarThree;
					}
				} else {
					// The first button without a saved score ends the scan of that zone, so later
					// buttons get no stars even if they have scores.
					break;
				}
			}
		}
	}
	
	public void MouseEntered(MouseResponder mp) {
		AudioSystem.PlaySound("map/map_level_btn_over");
		s_highLight.transform.localPosition = new Vector3(mp.transform.position.x, mp.transform.position.y, -1000f);
	}
	
	public void MouseExit(MouseResponder mp) {
		s_highLight.transform.localPosition = new Vector3(-600, 780, -1000f);
	}
	
	public void NextZone () {
		// In demo mode the next arrow does nothing from zone 2; past zone 13 the map wraps to zone
		// 1.
		if (!(_currentZoneNum == 2 && App.DEMO)) {
			
			_currentZoneNum++;
			
			if (_currentZoneNum <= 13) {
				CreateZone(_currentZoneNum);
			} else {
				_currentZoneNum = 1;
				CreateZone(_currentZoneNum);
			}
			
			ShowStarsOverButton();
			GetMaxCompleteLevel();
			
			// Button wiring and the door check wait 0.1 so that the old zone is gone and
			// GetChild(0) is the new one. The stars were already added synchronously above.
			App.screenStack.Top().AddTimer(0.1f, (t) => { 
				AddMessageToButtons(_currentLevelNum);
				UnblockNextZone();
			});
			
			ShowHidePrevArrow();
		}
	}

	public void PrevZone () {
		if (_currentZoneNum > 0) {
			_currentZoneNum--;
			CreateZone(_currentZoneNum);
			ShowStarsOverButton();
			GetMaxCompleteLevel();
			App.screenStack.Top().AddTimer(0.1f, (t) => { 
				AddMessageToButtons(_currentLevelNum);
				UnblockNextZone();
			});
		}
		ShowHidePrevArrow();
	}
	
	private void LoadIngamePanel() {
		if (IngamePanel.instance == null) {
			Application.LoadLevelAdditive(App.GetLevelName("ingame_panel"));
			IngamePanel.Show();
		} else {
			IngamePanel.Show();
		}

		// The panel setup runs on a 0.1 timer rather than in the same call as the load. For the
		// map, it hides the game controls and shows only the chapter labels.
		App.screenStack.Top().AddTimer(0.1f, (t) => {
			
			IngamePanel.instance.m_sandWatch.Hide();
			IngamePanel.instance.m_panel4.Hide();
			IngamePanel.instance.m_panel6.Hide();
			IngamePanel.instance.m_panel7.Hide();
			IngamePanel.instance.m_hintButton.Hide();
			IngamePanel.instance.m_skipButton.Hide();
			IngamePanel.instance.m_helpButton.Hide();
			IngamePanel.instance.m_returnButton.Hide();
			IngamePanel.instance.m_restartArrow.Hide();
			IngamePanel.instance.m_textCurrentScore.Hide();
			IngamePanel.instance.m_textHintsCount.Hide();
			IngamePanel.instance.m_textTotalScore.Hide();
			IngamePanel.instance.m_labelMathes.Hide();
			IngamePanel.instance.m_textCurrentScore.Hide();
			IngamePanel.instance.progresLine.Hide();
			IngamePanel.instance.s_starOne.Hide();
			IngamePanel.instance.s_starTwo.Hide();
			IngamePanel.instance.s_starThree.Hide();
			IngamePanel.instance.m_textPairsLeft.Hide();
			IngamePanel.instance.m_textTimeLeft.Hide();
			IngamePanel.instance.t_level_labe.Hide();
			IngamePanel.instance.m_textLevelNumber.Hide();
			IngamePanel.instance.t_chapter_labe.Show();
			IngamePanel.instance.t_chapterNumber_labe.Show();
			
			IngamePanel.instance.m_sandWatch.Hide();
			IngamePanel.instance.m_hintFill.Hide();

			// The three panel stars are pushed 100 units back in z; ButtonLoadLevel later sets
			// their local z to -30.
			IngamePanel.instance.s_starOne.transform.position = new Vector3(IngamePanel.instance.s_starOne.transform.position.x, IngamePanel.instance.s_starOne.transform.position.y, IngamePanel.instance.s_starOne.transform.position.z + 100f);
			IngamePanel.instance.s_starTwo.transform.position = new Vector3(IngamePanel.instance.s_starTwo.transform.position.x, IngamePanel.instance.s_starTwo.transform.position.y, IngamePanel.instance.s_starTwo.transform.position.z + 100f);
			IngamePanel.instance.s_starThree.transform.position = new Vector3(IngamePanel.instance.s_starThree.transform.position.x, IngamePanel.instance.s_starThree.transform.position.y, IngamePanel.instance.s_starThree.transform.position.z + 100f);
		});
	}
	
	private void UnblockNextZone () {
		
		float levelsInZone = 0;
		float levelsCompleted = 0;
		bool everyLevelHasStars = true;
		
		// The target counts three possible stars per button. For example, 8 buttons give 24, and
		// the door then needs (int)(24 * 0.75) = 18 children across the buttons.
		levelsInZone = zones.transform.GetChild(0).childCount * 3;
		
		for (int i = 0; i < zones.transform.GetChild(0).childCount; i++) {
			if (zones.transform.GetChild(0).transform.GetChild(i).transform.childCount != 0) {
				levelsCompleted += zones.transform.GetChild(0).transform.GetChild(i).transform.childCount;
			} else {
				everyLevelHasStars = false;
			}	
		}
		zoneProgresNum.GetComponent<TextMesh>().text = levelsCompleted + "/" + (int)(levelsInZone * 0.75f);
		
		// The door opens only when the child total reaches the target and every button has at
		// least one child. It then sets zone_N_complete, which the next zone's AddMessageToButtons
		// checks.
		if (levelsCompleted >= (int)(levelsInZone * 0.75f) && everyLevelHasStars) {
			s_btnDoor.GetComponent<Sprite>().frame = 2;
			s_btnDoor.onMouseClick = (a) => {DoorAction();};
			GameState.Set("zone_" + _currentZoneNum + "_complete");
		} else {
			s_btnDoor.onMouseClick = null;
		}
		
		// Frame 4 marks a total below the target. When the total is enough but some button has no
		// stars, the frame is left as it was and the door has no click handler.
		if (levelsCompleted < (int)(levelsInZone * 0.75f)) {
			s_btnDoor.GetComponent<Sprite>().frame = 4;
		}
	}
	
	private void ShowHidePrevArrow () {
		if (_currentZoneNum == 1) {
			arrowPrev.Hide();
		} else {
			arrowPrev.Show();
		}
	}

	public void DoorAction () {
		// In zone 13 the door opens the credits screen unless a credits object already exists.
		// Elsewhere it simulates a click on the next arrow, which plays the scroll sound and calls
		// NextZone.
		if (_currentZoneNum == 13) {
			if (!GameObject.Find("credits")) {
				App.LoadScreen("credits");
			}
		} else {
			arrowNext.LeftMouseClick(new Vector2());
		}
	}
}
