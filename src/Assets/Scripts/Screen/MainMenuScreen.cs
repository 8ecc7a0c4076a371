using UnityEngine;

using System;

/// <summary>
/// Main menu: wires the buttons, shows the current player's name, and on start reports corrupted
/// saves before offering to create a profile.
/// </summary>
public class MainMenuScreen : Screen
{
	[SerializeField] private Button m_playButton;			// кнопка "Играть"
	[SerializeField] private Button m_optionsButton;		// кнопка "Настройки"		
	[SerializeField] private Button m_exitButton;			// кнопка "Выход"				
	[SerializeField] private TextButton m_btnProfile;		// кнопка "Профайл"
    [SerializeField] private TextButton m_btnProfile2;
    [SerializeField] private TextButton m_creditsButton;	// кнопка "Авторы"
    [SerializeField] private TextButton m_mapButton;        // кнопка "Карта"
    [SerializeField] private TextMesh m_playerName;			// имя игрока
	private int index;

    /// <summary>
    /// Awake. Вызывается один раз при активации скрипта
    /// </summary>
    public override void Awake()
    {
        base.Awake();

        m_playButton.onMouseClick += OnPlayButton;
        m_exitButton.onMouseClick += OnExitButton;
        m_optionsButton.onMouseClick += OnOptionsButton;
		m_btnProfile.onMouseClick += OnProfileButton;
        m_btnProfile2.onMouseClick += OnProfileButton;
        m_creditsButton.onMouseClick += OnCreditsButton;
        m_mapButton.onMouseClick += OpenMap;

        if (Profiles.current != null)
        {
            // With no current profile, the name field keeps its scene value until OnBecameTop
            // clears it.
            m_playerName.text = Profiles.current.name.ToUpper();
        }
    }

    /// <summary>
    /// Запускает анимацию с рандомным таймером
    /// </summary>
    /// <param name="anim">Анимация, которую необходимо проиграть</param>
    private void PlayAnimationRandom(Sprite anim)
    {
        // запускает таймер, который ждет определенное кол-во сек
        AddTimer(Randomizer.Float(5f, 8f), (timer)=>
        {
            anim.Show();                                            // показывает анимацию
            anim.PlayAnimation(ChangeType.StartToEnd).onFinish+=delegate() {    // проигрывает анимацию от первого до последнего кадра
                anim.Hide();                                        // скрывает анимацию
                // It restarts itself on every finish, so the animation repeats after a fresh
                // Randomizer.Float(5, 8) delay for as long as the screen runs timers.
                PlayAnimationRandom(anim);                          // запускает анимацию с рандомным таймером
            };
        } );
        
    }

    private void SetLeftButtonsPositions()
    {
    }

    /// <summary>
    /// Start 
    /// </summary>
    public override void Start()
    {
        base.Start();

        AudioSystem.PlayMusic("track01");

        SetLeftButtonsPositions();

        GenericPanel<InventoryPanel>.Hide();
        GenericPanel<MinigamePanel>.Hide();
        IngamePanel.Hide();



        //Если загруженны сейвы с ошибкой, то сообщает об этом и предлагает создать новый
        if (Profiles.corruptProfiles.Count > 0)
        {
            // ShowNewProfileDialog is then called from the last corruption message's callback, so
            // the two dialogs never open together.
            ReportCorruptedProfiles();
        }
        else
        {
            ShowNewProfileDialog();
        }
        Profiles.ApplyCurrent();
 
        ShowGameFinishMessage();
        // Clears the shown name when the last profile is deleted; OnDestroy removes observers
        // under this name.
        NotificationCenter.AddObserver("LastProfileDelete", (notify) =>
        {
            m_playerName.text = string.Empty;
        });

        Resources.UnloadUnusedAssets();
    }

    public override void DoUpdate(float timeDelta)
    {
        base.DoUpdate(timeDelta);
    }

    public virtual void OnDestroy ()
    {
        // Observers are removed by notification name, so these strings must match the ones passed
        // to AddObserver.
        NotificationCenter.RemoveAllObserversByNotifiName("LastProfileDelete");
        NotificationCenter.RemoveAllObserversByNotifiName("ProfileChoosed");
    }

    public override void OnResignTop()
    {
        base.OnResignTop();
    }

	public override void OnBecameTop()
	{
        // Refreshed each time the menu returns to the top, so a profile added or removed meanwhile
        // is shown.
        m_playerName.text = Profiles.current != null ? Profiles.current.name.ToUpper() : string.Empty;

        base.OnBecameTop();
	}

	public override void FadeIn(float to)
	{
		base.FadeIn(to);
		if (m_playerName != null)
		{
            m_playerName.FadeInOldWay(to);
		}
    }
	
	public override void FadeOut()
	{
		base.FadeOut();
		if (m_playerName != null)
		{
            m_playerName.FadeOutOldWay();
		}
    }
    
    /// <summary>
    /// Клик по кнопке "Ед еще игры"
    /// </summary>
    /// <param name="m"></param>
    private void OnSolvelixMoreGamesClick(MouseResponder m)
    {
        App.LoadScreen("more_solvelix_games");
        return;
    }

    /// <summary>
    /// Клик по кнопке "Играть"
    /// </summary>
    /// <param name="m"></param>
	private void OnPlayButton(MouseResponder button)
	{
        AudioSystem.StopMusic();
        // если профиль игрока установлен
        if (Profiles.current != null)
		{
			// и тип установки не установлен
			if (Profiles.current.options.gameType == -1)
			{
				// то запустить выбор режима игры
				RequestDialog<int>.DoShow("mode_select", a => { PlayGame();});
			}
			// иначе
			else
			{
				// запускае выбор игры
				PlayGame();
			}
		}
	}

    /// <summary>
    /// Клик по кнопке "Выход"
    /// </summary>
    /// <param name="m"></param>
	private void OnExitButton(MouseResponder button)
	{
		string template = "yesno_dialog";
		if (App.isPhone)
		{
			template = "yesno_dialog_mobile";
		}
		RequestDialog<bool>.DoShow(template, dialog =>
		{
			if (dialog.result == true)
			{
				// The button takes no further clicks while the application quits. Application.Quit
				// does nothing in the Unity editor.
				m_exitButton.ignoreMouse = true;
				Application.Quit();
			}
		}, Localization.GetString("want_to_exit"));
	}
	
    /// <summary>
    /// Клик по кнопке "Опции"
    /// </summary>
    /// <param name="m"></param>
	private void OnOptionsButton(MouseResponder button)
	{
        if (Profiles.current != null)
        {
            App.LoadScreen("options");
        }
	}

    /// <summary>
    /// Клик по кнопке "Авторы"
    /// </summary>
    /// <param name="m"></param>
	private void OnCreditsButton(MouseResponder m)
    {
        App.LoadScreen("credits");
    }
    
    private void OpenMap(MouseResponder m)
    {
        // In the demo, once GAME_COMPLETE is set, the map is replaced by the demo screen.
        if (App.DEMO && GameState.Has("GAME_COMPLETE"))
        {
            App.LoadLevel(Application.isMobilePlatform ? "demo_screen" : "demo_screen");
        }
        else
        {
            App.LoadScreen("scene_map");
        }
    }

    /// <summary>
    /// Клик по кнопке "Дополительная игра"
    /// </summary>
    /// <param name="m"></param>
    private void OnExtrasButtonClick(MouseResponder m)
    {
        if (Profiles.current != null)
        {
            if (App.COLLECTORS_EDITION)
            {
                App.LoadLevel("bonus_gameplay_screen");
            }
            else
            {
                // Extras open only in the collectors edition; otherwise a purchase message shows
                // for 7 seconds.
                MessageDialog.DoShow("message_dialog", Localization.GetString("extra_buy_the_game", "common"), seconds: 7f);
            }
        }
    }

    /// <summary>
    /// Клик по кнопке \"Профайл\"
    /// </summary>
    /// <param name="m"></param>
	private void OnProfileButton(MouseResponder m)
	{
        App.LoadScreen("profiles");
	}

    /// <summary>
    /// Запрос сообщения о завершении игры
    /// </summary>
    private void ShowGameFinishMessage()
    {
        // если профиль игрока установлен
        if (Profiles.current != null)
        {
            // и это коллекционное издание
            if (App.COLLECTORS_EDITION)
            {
                // то показать сообщение
                if (GameState.Has("STANDART_GAME_HAS_COMPLETE") && !GameState.Has("SHOW_SE_FINISHED_MESSAGE"))
                {
                    // Each finish message shows once. Its SHOW_* flag is set only when the dialog
                    // opens, one second later.
                    AddTimer(1f, a =>
                    {
                        MessageDialog.DoShow("message_dialog", Localization.GetString("standart_game_finished", "common"), seconds: 7f);
                        GameState.Set("SHOW_SE_FINISHED_MESSAGE", true);
                    });
                }
                // The collectors edition can queue both messages, and both timers use the same
                // 1-second delay.
                if (GameState.Has("COLLECTORS_GAME_HAS_COMPLETE") && !GameState.Has("SHOW_CE_FINISHED_MESSAGE"))
                {
                    AddTimer(1f, a =>
                    {
                        MessageDialog.DoShow("message_dialog", Localization.GetString("ce_is_complete", "common"), seconds: 7f);
                        GameState.Set("SHOW_CE_FINISHED_MESSAGE", true);
                    });
                }
            }
            // иначе
            else
            {
                if (GameState.Has("STANDART_GAME_HAS_COMPLETE") && !GameState.Has("SHOW_SE_FINISHED_MESSAGE"))
                {
                    AddTimer(1f, a =>
                    {
                        MessageDialog.DoShow("message_dialog", Localization.GetString("standart_game_finished", "common"), seconds: 7f);
                        GameState.Set("SHOW_SE_FINISHED_MESSAGE", true);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Запуск игры
    /// </summary>
	private void PlayGame()
	{
        // запуск уровня
		App.StartPlaying(1);
	}

    /// <summary>
    /// Показ сообщения о плохих сейвах
    /// </summary>
	private void ReportCorruptedProfiles()
	{
		// The count is taken once. The list is cleared only in the last dialog's callback, so
		// indexing stays valid through the whole chain.
		int cnt = Profiles.corruptProfiles.Count; // кол-во сейвов с ошибкой
		int i = 0;	

        Action<MessageDialog> showNextCorruptProfile = null;
        showNextCorruptProfile = (a) =>
        {
            string fileName = Profiles.corruptProfiles[i];          // имя сейва
            // Each dialog's callback opens the next one. i is incremented after DoShow, so the i
            // == cnt - 1 test refers to the file just shown. The last callback unblocks input,
            // offers a new profile and empties the list.
            MessageDialog.DoShow("message_dialog", "\"" + fileName + "\" " + Localization.GetString("PROFILE_CORRUPT", "common"), i == cnt - 1 ? (m) => {m_inputBlocker.Hide();ShowNewProfileDialog(); Profiles.corruptProfiles.Clear(); } : showNextCorruptProfile);
            i++;        
        };
			
		// Input stays blocked until the last message's callback runs.
		m_inputBlocker.Show();
        AddTimer(0.5f, (timer) => { showNextCorruptProfile(null); } );
	}

    /// <summary>
    /// Диалог, который позволяет создать нового игрока, если его нет
    /// </summary>
	private void ShowNewProfileDialog()
	{		
		if (Profiles.current == null)
		{
			m_inputBlocker.Show();
            AddTimer(0.5f, (timer) =>
            {
                m_inputBlocker.Hide();
                RequestDialog<string>.DoShow("newProfile", dialog =>
                {
                    // An empty name creates no profile.
                    if (dialog.result != string.Empty)
                    {
                        Profiles.AddProfile(dialog.result, true);
                        Profiles.Save();
                    }
                }, null, true);
            });
        }
		else
		{
			m_playerName.text = Profiles.current.name.ToUpper();
			// Stores the current full-screen state in the profile's options.
			Profiles.current.options.fullScreen = UnityEngine.Screen.fullScreen;
		}
	}
}
