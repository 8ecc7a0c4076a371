/*
 * Loads per-level settings from a scenario XML, keeps them in static fields, and moves the player
 * between levels. StartLevel is the entry point: ResetLevelData restores defaults, LoadLevelData
 * fills levelMode and the attribute object for that mode, and then a scene is picked from
 * levelMode. Profiles.current.lastLevel holds the level being played, and LoadNextLevel,
 * RestartCurrentLevel and the two save methods all read it. Progress and best scores go into
 * GameState under "max_level" and "level_<n>_score" keys. GetThreeStarsScore and
 * GetCountOfSandWatchXML read the same XML again to look up a single attribute for one level.
 */
using UnityEngine;
using System.Xml;
using System.IO;
using System.Collections.Generic;

public class LevelController
{
	//временные критерии для рассчета очков
	public static int currentScore
	{
		get {
			return m_currentScore;
		}
		set
		{
			m_currentScore = value;
		}
	}
	private static int m_currentScore = 0;
	public static int totalScore = 0;
	public  static int hintsCount = 0; //temporary
	public static int sandWatchCount = 0; //temporary
    public static LevelMode levelMode;
	public static int hintsCountBonusLevel = 0;
	/// <summary>
	/// Scratch value filled by SaveMaxCompleteLevel from GameState before each comparison.
	/// </summary>
	private static int playerMaxLevel = 0;
    public static int lastTime = 0;
	private const int LEVELS_COUNT = 91;
    /// <summary>
    /// Set to the number of child nodes under &lt;levels&gt; by LoadLevelData and
    /// GetCountOfSandWatchXML, and compared with lastLevel in LoadNextLevel to detect the final
    /// level.
    /// </summary>
    public static int levelsCount = 0;
    private const int DEMO_LAST_LEVEL = 20;


    public static float needPointsForThreeStar = 0f;
    public static float needProgresForOneStar = 0.1f;
    public static float needProgresForTwoStar = 0.6f;
    public static float needProgresForThreeStar = 0.983f;
    public static float sandWatchGiveTime = 20f;
    public static bool useSkip = false;

	/// <summary>
	/// One shared instance serves the Pairs, Tripples, TripplesPairs, BigSmall, Halfs and
	/// BlackWhite modes, so each load must start from ResetLevelData.
	/// </summary>
	public static PairsAttributes pairsAttributes = new PairsAttributes();
	/// <summary>
	/// Heap levels use this separate instance, not pairsAttributes, even though it has the same
	/// base fields.
	/// </summary>
	public static HeapAttributes heapAttributes = new HeapAttributes();
    public static PuzzleAttributes puzzleAttributes = new PuzzleAttributes();
	public static SlidersAttributes sliderAttributes = new SlidersAttributes();
	public static MemoryAttributes memoryAttributes = new MemoryAttributes();

	/// <summary>
	/// Numbering starts at 1, so default(LevelMode) is 0 and names no mode.
	/// </summary>
	public enum LevelMode
	{
		Pairs = 1,
		Tripples,
		TripplesPairs,
		Halfs,
		BlackWhite,
		Heap,
		Puzzle,
		Sliders,
		BigSmall,
		Memory
	}
	
	public class PairsAttributes
	{
		public int pairsCount;
		public int fakeCount;
		public List<string> groups = new List<string>();
		public int baseTime = 600;
		public bool isMoving;
		public bool isStaying;
		//итемы для бонусных уровней
		public bool createBombs;//будут ли в бонусе бомбы
		public int countOfBombs;//кол-во бомб на уровне
		public bool createLeaves;//будут ли в бонусе листья
		public int countOfLeaves;//кол-во листьев на уровне
	}

	/// <summary>
	/// Adds the isDouble and isBW flags, which only the Heap branch of LoadLevelData sets.
	/// </summary>
	public class HeapAttributes : PairsAttributes
	{
		public bool isDouble;
		public bool isBW;
	}

    public class PuzzleAttributes
    {
        public int number;
    }

	public class SlidersAttributes
	{
		public int number;
		/// <summary>
		/// Not read from the XML, so it keeps 15 unless other code changes it.
		/// </summary>
		public int pieces = 15;
	}

	public class MemoryAttributes
	{
		public List<int> layers = new List<int>();
		public int baseTime = 600;
	}

	/// <summary>
	/// Finds the first &lt;level&gt; under game/levels whose "number" attribute equals level and
	/// copies its attributes into the static fields. Call ResetLevelData first: groups and layers
	/// are appended to, and attributes missing from the XML keep whatever value they already had.
	/// </summary>
	public static void LoadLevelData(int level)
	{
		XmlDocument xmlDoc = new XmlDocument();
		// With no resolver, no external DTDs or entities are fetched while the document is parsed.
		xmlDoc.XmlResolver = null;

		// A scenario.xml one folder above Application.dataPath takes precedence over the copy
		// built into Resources at "scenario/scenario".
		string scPath = Path.Combine(Application.dataPath, "../scenario.xml");
		if(File.Exists(scPath))  {
			xmlDoc.Load(scPath);
		} else  {
			TextAsset scenarioText = (TextAsset)Resources.Load("scenario/scenario");
			xmlDoc.LoadXml(scenarioText.text);
		}
	
		XmlNode xmlRoot = xmlDoc.SelectSingleNode("game");
		XmlNode xmlLevels = xmlRoot.SelectSingleNode("levels");
		if (xmlLevels == null) {
			Debug.Log("file reading error");
		}
		
		
		levelsCount = xmlLevels.ChildNodes.Count;
		
		foreach(XmlNode _xmlLevel in xmlLevels.ChildNodes) {
			
			int _levelNumber = 0;
			// An unparsable number gives 0, so such a node only matches when level is 0.
			int.TryParse(_xmlLevel.Attributes.GetNamedItem("number").Value, out _levelNumber);
			
			if (_levelNumber != level)
				continue;
				
			string _levelType = _xmlLevel.Attributes.GetNamedItem("type").Value;
			// On an unknown type only an error is logged, and levelMode keeps its earlier value
			// (Pairs after a reset), so the next switch reads attributes as for Pairs.
			switch (_levelType) {
				case "pairs":
					levelMode = LevelMode.Pairs;
					break;
				case "tripples":
					levelMode = LevelMode.Tripples;
					break;
				case "tripplespairs":
					levelMode = LevelMode.TripplesPairs;
					break;
				case "halfs":
					levelMode = LevelMode.Halfs;
					break;
				case "blackwhite":
					levelMode = LevelMode.BlackWhite;
					break;
				case "heap":
					levelMode = LevelMode.Heap;
					break;
				case "puzzle":
					levelMode = LevelMode.Puzzle;
					break;
				case "sliders":
					levelMode = LevelMode.Sliders;
					break;
				case "bigsmall":
					levelMode = LevelMode.BigSmall;
					break;
				case "memory":
					levelMode = LevelMode.Memory;
					break;
				default:
					Debug.LogError("unknown game mode " + _levelType);
					break;
			}
			
			switch (levelMode)
			{
				case LevelMode.Pairs:
				case LevelMode.Tripples:
				case LevelMode.TripplesPairs:
				case LevelMode.BigSmall:
					if(_xmlLevel.Attributes.GetNamedItem("pairsCount") != null)
					{
						// If int.TryParse fails, its out target is set to 0, so a malformed value
						// overwrites the default instead of keeping it.
						int.TryParse(_xmlLevel.Attributes.GetNamedItem("pairsCount").Value, out pairsAttributes.pairsCount);
					}
					if(_xmlLevel.Attributes.GetNamedItem("fakeCount") != null)
					{
						int.TryParse(_xmlLevel.Attributes.GetNamedItem("fakeCount").Value, out pairsAttributes.fakeCount);
					}
					else
						pairsAttributes.fakeCount = 0;
					// baseTime has no else branch; when it is absent, the value from
					// ResetLevelData (600) remains.
					if(_xmlLevel.Attributes.GetNamedItem("baseTime") != null)
					{
						int.TryParse(_xmlLevel.Attributes.GetNamedItem("baseTime").Value, out pairsAttributes.baseTime);
					}
					if(_xmlLevel.Attributes.GetNamedItem("isMoving") != null)
					{
						// bool.TryParse accepts "true"/"false" in any case, and anything else
						// gives false.
						bool.TryParse(_xmlLevel.Attributes.GetNamedItem("isMoving").Value, out pairsAttributes.isMoving);
					}
					else
						pairsAttributes.isMoving = false;
					if(_xmlLevel.Attributes.GetNamedItem("isStaying") != null)
					{
						bool.TryParse(_xmlLevel.Attributes.GetNamedItem("isStaying").Value, out pairsAttributes.isStaying);
					}
					else
						pairsAttributes.isStaying = false;
					if(_xmlLevel.Attributes.GetNamedItem("groups") != null)
					{
						string _groups = _xmlLevel.Attributes.GetNamedItem("groups").Value;
						// Each character becomes its own group, e.g. groups="abc" gives "a", "b",
						// "c".
						foreach(char _c in _groups.ToCharArray(0, _groups.Length))
							pairsAttributes.groups.Add(_c.ToString());
					}
					if(_xmlLevel.Attributes.GetNamedItem("createBombs") != null)
					{
						bool.TryParse(_xmlLevel.Attributes.GetNamedItem("createBombs").Value, out pairsAttributes.createBombs);
					}
					else
						pairsAttributes.createBombs = false;
					if(_xmlLevel.Attributes.GetNamedItem("countOfBombs") != null)
					{
						int.TryParse(_xmlLevel.Attributes.GetNamedItem("countOfBombs").Value, out pairsAttributes.countOfBombs);
					}
					else
						pairsAttributes.countOfBombs = 0;
					if(_xmlLevel.Attributes.GetNamedItem("createLeaves") != null)
					{
						bool.TryParse(_xmlLevel.Attributes.GetNamedItem("createLeaves").Value, out pairsAttributes.createLeaves);
					}
					else
						pairsAttributes.createLeaves = false;
					if(_xmlLevel.Attributes.GetNamedItem("countOfLeaves") != null)
					{
						int.TryParse(_xmlLevel.Attributes.GetNamedItem("countOfLeaves").Value, out pairsAttributes.countOfLeaves);
					}
					else
						pairsAttributes.countOfLeaves = 0;
					break;
				case LevelMode.Halfs:
				case LevelMode.BlackWhite:
					if(_xmlLevel.Attributes.GetNamedItem("pairsCount") != null)
					{
						int.TryParse(_xmlLevel.Attributes.GetNamedItem("pairsCount").Value, out pairsAttributes.pairsCount);
					}
					if(_xmlLevel.Attributes.GetNamedItem("fakeCount") != null)
					{
						int.TryParse(_xmlLevel.Attributes.GetNamedItem("fakeCount").Value, out pairsAttributes.fakeCount);
					}
					else
						pairsAttributes.fakeCount = 0;
					if(_xmlLevel.Attributes.GetNamedItem("baseTime") != null)
					{
						int.TryParse(_xmlLevel.Attributes.GetNamedItem("baseTime").Value, out pairsAttributes.baseTime);
					}
					// These two modes force isMoving off and read no isStaying, bomb or leaf
					// attributes.
					pairsAttributes.isMoving = false;
					if(_xmlLevel.Attributes.GetNamedItem("groups") != null)
					{
						string _groups = _xmlLevel.Attributes.GetNamedItem("groups").Value;
						foreach(char _c in _groups.ToCharArray(0, _groups.Length))
							pairsAttributes.groups.Add(_c.ToString());
					}
					break;
				case LevelMode.Heap:
					if(_xmlLevel.Attributes.GetNamedItem("pairsCount") != null)
					{
						int.TryParse(_xmlLevel.Attributes.GetNamedItem("pairsCount").Value, out heapAttributes.pairsCount);
					}
					if(_xmlLevel.Attributes.GetNamedItem("baseTime") != null)
					{
						int.TryParse(_xmlLevel.Attributes.GetNamedItem("baseTime").Value, out heapAttributes.baseTime);
					}
					// Heap levels always start with no fakes and no movement, whatever the XML
					// says.
					heapAttributes.fakeCount = 0;
					heapAttributes.isMoving = false;
					if(_xmlLevel.Attributes.GetNamedItem("isDouble") != null)
					{
						bool.TryParse(_xmlLevel.Attributes.GetNamedItem("isDouble").Value, out heapAttributes.isDouble);
					}
					else
						heapAttributes.isDouble = false;
					if(_xmlLevel.Attributes.GetNamedItem("isBW") != null)
					{
						bool.TryParse(_xmlLevel.Attributes.GetNamedItem("isBW").Value, out heapAttributes.isBW);
					}
					else
						heapAttributes.isBW = false;
					if(_xmlLevel.Attributes.GetNamedItem("groups") != null)
					{
						string _groups = _xmlLevel.Attributes.GetNamedItem("groups").Value;
						foreach(char _c in _groups.ToCharArray(0, _groups.Length))
							heapAttributes.groups.Add(_c.ToString());
					}
					break;
				case LevelMode.Puzzle:
					if(_xmlLevel.Attributes.GetNamedItem("chapter") != null)
					{
						// The "chapter" attribute becomes the number that StartLevel appends to
						// the puzzle scene name.
						int.TryParse(_xmlLevel.Attributes.GetNamedItem("chapter").Value, out puzzleAttributes.number);
					}
					break;
				case LevelMode.Sliders:
					if(_xmlLevel.Attributes.GetNamedItem("chapter") != null)
					{
						int.TryParse(_xmlLevel.Attributes.GetNamedItem("chapter").Value, out sliderAttributes.number);
					}
					break;
				case LevelMode.Memory:
					if(_xmlLevel.Attributes.GetNamedItem("baseTime") != null)
					{
						int.TryParse(_xmlLevel.Attributes.GetNamedItem("baseTime").Value, out memoryAttributes.baseTime);
					}
					if(_xmlLevel.Attributes.GetNamedItem("layers") != null)
					{
						string _layers = _xmlLevel.Attributes.GetNamedItem("layers").Value;
						foreach(char _c in _layers.ToCharArray(0, _layers.Length))
							memoryAttributes.layers.Add((int)char.GetNumericValue(_c));
					}
					break;
			}
			// Stops at the first matching node, so later nodes with the same number are ignored.
			break;
		}
		// Runs even when no level matched, and changes all three time values whatever the mode.
		// Type 0 sets 86400, type 2 removes 20% (600 - round(120) = 480), and type 1 or any other
		// value leaves them as loaded.
		switch (Profiles.current.options.gameType)
		{
			case 0:
				pairsAttributes.baseTime = 86400;
				heapAttributes.baseTime = 86400;
				memoryAttributes.baseTime = 86400;
				break;
			case 1:
				break;
			case 2:
				pairsAttributes.baseTime -= Mathf.RoundToInt(pairsAttributes.baseTime * 0.2f);
				heapAttributes.baseTime -= Mathf.RoundToInt(heapAttributes.baseTime * 0.2f);
				memoryAttributes.baseTime -= Mathf.RoundToInt(memoryAttributes.baseTime * 0.2f);
				break;
		}
	}

	/// <summary>
	/// Restores the defaults that LoadLevelData relies on when an attribute is absent, and empties
	/// the lists it appends to.
	/// </summary>
	public static void ResetLevelData()
	{
		levelMode = LevelMode.Pairs;
		pairsAttributes.groups.Clear();
		pairsAttributes.baseTime = 600;
		pairsAttributes.fakeCount = 0;
		pairsAttributes.isMoving = false;
		HOGenerator.isStaying = false;
		pairsAttributes.pairsCount = 0;
		pairsAttributes.createBombs = false;
		pairsAttributes.countOfBombs = 0;
		pairsAttributes.createLeaves = false;
		pairsAttributes.countOfLeaves = 0;
		heapAttributes.groups.Clear();
		heapAttributes.baseTime = 600;
		heapAttributes.fakeCount = 0;
		heapAttributes.isMoving = false;
		heapAttributes.pairsCount = 0;
        puzzleAttributes.number = 0;
		sliderAttributes.number = 0;
		memoryAttributes.baseTime = 600;
		memoryAttributes.layers.Clear();
	}

	/// <summary>
	/// The order matters: reset, then load, so that the scene choice and the next scene see this
	/// level's data. lastLevel is stored before the scene loads so the later navigation and save
	/// calls refer to this level.
	/// </summary>
	public static void StartLevel(int number)
	{
		LevelController.ResetLevelData();
		LevelController.LoadLevelData(number);
		Profiles.current.lastLevel = number.ToString();
		switch (LevelController.levelMode)
		{
			case LevelController.LevelMode.Pairs:
			case LevelController.LevelMode.Tripples:
			case LevelController.LevelMode.TripplesPairs:
			case LevelController.LevelMode.Halfs:
			case LevelController.LevelMode.BlackWhite:
			case LevelController.LevelMode.Heap:
			case LevelController.LevelMode.BigSmall:
				App.LoadLevel("scene_pairs");
				break;
            case LevelController.LevelMode.Puzzle:
                // Scene name comes from the chapter, e.g. chapter 3 loads "scene_puzzle_3".
                App.LoadLevel("scene_puzzle_" + puzzleAttributes.number);
                break;
            case LevelController.LevelMode.Sliders:
                App.LoadLevel("scene_sliders");
                break;
            case LevelController.LevelMode.Memory:
                App.LoadLevel("scene_memory");
                break;
		}

        // Creates the "max_level" key at 0 on first play, because SaveMaxCompleteLevel does
        // nothing while the key is absent.
        if (!GameState.Has("max_level")) 
        {
            GameState.Set("max_level", 0f);
        }
		
	}
	
	/// <summary>
	/// An unparsable lastLevel counts as 0, so play continues at level 1.
	/// </summary>
	public static void LoadNextLevel()
	{	int _intLevel = 0;
		int.TryParse(Profiles.current.lastLevel, out _intLevel); 
		
		// levelsCount reflects the most recent XML read, which StartLevel's call to LoadLevelData
		// refreshes.
		if (_intLevel == levelsCount) {
			GameState.Set("GAME_COMPLETE");
			// After the last level, progress loops back to level 1 and hints are set to 10 before
			// the credits scene loads.
			Profiles.current.lastLevel = "1";
			GameState.Set("hints_count", 10f);
			App.LoadLevel("credits");
			return;
		}
        // DEMO_LAST_LEVEL - 1 is 19, so in demo builds finishing level 19 shows the demo screen
        // and level 20 is never started.
        if(_intLevel == DEMO_LAST_LEVEL - 1 && App.DEMO)
        {
            App.LoadLevel("demo_screen");
            return;
        }
		_intLevel = _intLevel + 1;
		StartLevel(_intLevel); 
			
	}
	/// <summary>
	/// Reloads the level named by lastLevel from scratch through StartLevel, with a fresh reset and
	/// XML read.
	/// </summary>
	public static void RestartCurrentLevel()
	{	int _intLevel = 0;
		int.TryParse(Profiles.current.lastLevel, out _intLevel); 
		StartLevel(_intLevel); 
		
	}
	
	//Записывает максимальный пройденный игроком уровень
	public static void SaveMaxCompleteLevel()
	{
		if (GameState.Has("max_level")) {
			// The stored value goes through ToString before parsing, so it is read whether it was
			// saved as a float or as a string.
			int.TryParse(GameState.Get("max_level").ToString(), out playerMaxLevel);
			Debug.Log("playerMaxLevel= " + playerMaxLevel);
			// Unlike the TryParse calls, int.Parse throws if lastLevel is not an integer string.
			if (playerMaxLevel < int.Parse(Profiles.current.lastLevel))
			{
				Debug.Log("Profiles.current.lastLevel= " + Profiles.current.lastLevel);
				GameState.Set("max_level", Profiles.current.lastLevel);
			}
   		}
	}

	//Рассчет очков для звезды
	public static void SaveLevelScoreForStars()
	{
		// The per-level key takes the form "level_<n>_score", e.g. "level_5_score".
		if (GameState.Has("level_" + Profiles.current.lastLevel + "_score"))
		{
			Debug.Log(Profiles.current.lastLevel);
			int savedScore = 0;
			int.TryParse(GameState.Get("level_" + Profiles.current.lastLevel + "_score").ToString(), out savedScore);
			Debug.Log("savedScore= "+savedScore);
			Debug.Log("currentScore= "+currentScore);
			// Keeps the best score only: saved 1200 and current 1500 stores 1500, while a current
			// 900 leaves 1200 in place.
			if (savedScore < currentScore)
			{
				GameState.Set("level_" + Profiles.current.lastLevel + "_score", (float)currentScore);
			}
		}
		else
		{
			Debug.Log("currentScore= " + currentScore);
			GameState.Set("level_" + Profiles.current.lastLevel + "_score", (float)currentScore);
		}
	}

	/// <summary>
	/// Reads the "score" attribute of the first level with this number, giving 0 when it is absent
	/// or unparsable and -777 when no level matches. Unlike LoadLevelData, it leaves levelsCount
	/// and the other static state untouched.
	/// </summary>
	public static int GetThreeStarsScore(int levelNumber)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;

        string scPath = Path.Combine(Application.dataPath, "../scenario.xml");
        if (File.Exists(scPath))
        {
            xmlDoc.Load(scPath);
        }
        else
        {
            TextAsset scenarioText = (TextAsset)Resources.Load("scenario/scenario");
            xmlDoc.LoadXml(scenarioText.text);
        }

        XmlNode xmlRoot = xmlDoc.SelectSingleNode("game");
        XmlNode xmlLevels = xmlRoot.SelectSingleNode("levels");
        if (xmlLevels == null)
        {
            Debug.Log("file reading error");
        }

        foreach (XmlNode _xmlLevel in xmlLevels.ChildNodes)
        {
            int _levelNumber = 0;
            int.TryParse(_xmlLevel.Attributes.GetNamedItem("number").Value, out _levelNumber);

            if (_levelNumber != levelNumber)
                continue;
            int _score = 0;
            if (_xmlLevel.Attributes.GetNamedItem("score") != null)
            {
                int.TryParse(_xmlLevel.Attributes.GetNamedItem("score").Value, out _score);
            }
            return _score;
        }
        return -777;
    }
    /// <summary>
    /// Same lookup as GetThreeStarsScore, but reads the "SWcount" attribute and returns -776 when
    /// no level matches.
    /// </summary>
    public static int GetCountOfSandWatchXML(int levelNumber)
    {
        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.XmlResolver = null;

        string scPath = Path.Combine(Application.dataPath, "../scenario.xml");
        if (File.Exists(scPath))
        {
            xmlDoc.Load(scPath);
        }
        else
        {
            TextAsset scenarioText = (TextAsset)Resources.Load("scenario/scenario");
            xmlDoc.LoadXml(scenarioText.text);
        }

        XmlNode xmlRoot = xmlDoc.SelectSingleNode("game");
        XmlNode xmlLevels = xmlRoot.SelectSingleNode("levels");
        if (xmlLevels == null)
        {
            Debug.Log("file reading error");
        }

        // Also refreshes levelsCount, so calling this changes the final-level check in
        // LoadNextLevel.
        levelsCount = xmlLevels.ChildNodes.Count;

        foreach (XmlNode _xmlLevel in xmlLevels.ChildNodes)
        {
            int _levelNumber = 0;
            int.TryParse(_xmlLevel.Attributes.GetNamedItem("number").Value, out _levelNumber);

            if (_levelNumber != levelNumber)
                continue;
            int _count = 0;
            if (_xmlLevel.Attributes.GetNamedItem("SWcount") != null)
            {
                int.TryParse(_xmlLevel.Attributes.GetNamedItem("SWcount").Value, out _count);
            }
            return _count;
        }
        return -776;
    }

}
