using System.IO;
using UnityEngine;

/// <summary>
/// Класс для работы со сценой настроек
/// </summary>
public class OptionsScreen : Screen
{
	[SerializeField] private ColorPlane m_fade;				// чернота
	[SerializeField] private Button m_buttonOK;				// кнопка "Ок"
	[SerializeField] private Button m_buttonCancel;			// кнопка "Отмена"
	[SerializeField] private ScrollBar m_sliderMusicVolume;	// полоска с громкостью мызыки
	[SerializeField] private ScrollBar m_sliderSoundVolume;	// полоска с громкостью звуков
	[SerializeField] private CheckBox m_fullScreenCheckBox;	// флаг экрана на весь экран
	[SerializeField] private CheckBox m_customCursorCheckBox; // flag is cusor eill use custom inplementation
    [SerializeField] private TextButton m_btnDifficulty;

	private bool m_prevFullscreenState;					// предыдущие состояни окна приложения
	struct OptionValues
	{
		public float music;
		public float sound;
		public float interNoise;
		public float voice;
        public bool fullScreen;
        public bool customCursor;
	}

	private OptionValues m_optionValues = new OptionValues();	// объект с типом Опции

	private int m_result;	// результат
	AudioItem m_sliderSound;	// AudioItem звука скролла

    /// <summary>
    /// Awake. Вызывается один раз при активации скрипта
    /// </summary>
	public override void Awake()
	{
		base.Awake();

		m_buttonOK.onMouseClick += OnBtnOk;
		m_buttonCancel.onMouseClick += OnBtnCancel;
	}

    /// <summary>
    /// Start. Вызывается перед Update
    /// </summary>
	public override void Start()
	{
		base.Start();

		// The profile takes the real window state, because the window may have been switched
		// outside this screen.
		Profiles.current.options.fullScreen = UnityEngine.Screen.fullScreen;
        // Seeding the previous state here keeps the first DoUpdate from reporting a change.
        m_prevFullscreenState = UnityEngine.Screen.fullScreen;
        m_sliderMusicVolume.Value = Profiles.current.options.musicVolume;	// высчитываем положение полоски громкости музыки
        m_sliderSoundVolume.Value = Profiles.current.options.soundVolume;	// высчитываем положение полоски громкости звуков

        m_fullScreenCheckBox.Value = Profiles.current.options.fullScreen;	// устанваливаем полноэкранный режим

		m_optionValues.fullScreen = m_fullScreenCheckBox.Value;
        m_customCursorCheckBox.Value = Profiles.current.options.customCursor;

        // Snapshot of the starting values for Cancel. The handlers below write to the profile
        // immediately.
        m_optionValues.music = m_sliderMusicVolume.Value;					// установить настройки для музыки
        m_optionValues.sound = m_sliderSoundVolume.Value;					// установить настройки для засуков
        m_optionValues.fullScreen = m_fullScreenCheckBox.Value;
        m_optionValues.customCursor = m_customCursorCheckBox.Value;

        // Each handler sets the preview sound's volume to the new slider value, so the click is
        // heard at the level just chosen.
        m_sliderSound = AudioItem.Create("sounds/common/options_slider", gameObject, () => 1.0f);	// создаем объект, который будет воиспроизводить звук

		m_sliderMusicVolume.onChange += (ScrollBar sender) =>	// обработчик смены значения полоски громкости музыки
		{
			Profiles.current.options.musicVolume = sender.Value;					// устанавливаем настройку громкости музыки
            AudioSystem.MusicVolume = sender.Value;									// установка значения громкости музыки
			m_sliderSound.volume = sender.Value;									// установка значения громкости звука ползунка
			m_sliderSound.Continue();												// воиспроизвести звук для ползунка
        };

		m_sliderSoundVolume.onChange += (ScrollBar sender) =>	// обработчик смены значения полоски громкости звуков
		{
			Profiles.current.options.soundVolume = sender.Value;					// устанавливаем настройку громкости звука
			AudioSystem.SoundVolume = sender.Value;									// установка значения громкости звука
            m_sliderSound.volume = sender.Value;									// установка значения громкости звука ползунка
			m_sliderSound.Continue();												// воиспроизвести звук для ползунка
		};

		// This only switches the window. The profile and checkbox are updated in DoUpdate once the
		// window state actually changes.
		m_fullScreenCheckBox.onChange += (CheckBox sender) =>	// обработчик смены вида отображения экрана
		{
			App.SetFullscreen(sender.Value);										// устанавливаем полноэкранный режим
        };

        m_customCursorCheckBox.onChange += (CheckBox sender) =>	// set cursor display mode
        {
            Profiles.current.options.customCursor = sender.Value;									// устанавливаем режим курсора
            // A custom cursor means the system cursor is off.
            App.useSystemCursor = !sender.Value;
        };

        m_btnDifficulty.onMouseClick += (MouseResponder click) =>
        {
            // The dialog's result is ignored here, because ModeSelect writes gameType and saves
            // the profile itself.
            RequestDialog<int>.DoShow("mode_select", a => { });
        };

	}

    /// <summary>
    /// DoUpdate. Вызывается каждый кадр
    /// </summary>
    /// <param name="timeDelta">Индекс обновления</param>
	public override void DoUpdate(float timeDelta)
	{
		base.DoUpdate(timeDelta);
		// если был отжат ESC, то закрыть сцену
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			// Escape acts like Cancel and restores the snapshot.
			OnBtnCancel(null);
		}
        
        // The window state is polled every frame, so a fullscreen change from elsewhere is
        // mirrored into the profile and the checkbox.
        bool newState = UnityEngine.Screen.fullScreen;
        if(m_prevFullscreenState != newState)
        {
            Profiles.current.options.fullScreen = newState;
            m_fullScreenCheckBox.Value = newState;
        }

        m_prevFullscreenState = newState;
    }

    /// <summary>
    /// Тест воиспроизведения звука при перемещении скролл-бара
    /// </summary>
    /// <param name="p">Позиция скролл-бара</param>
	private void PlaySliderSound(ref float p)
	{		
	}


    /// <summary>
    /// Запускает анимацию с рандомным таймером
    /// </summary>
    /// <param name="anim">Анимация, которую необходимо проиграть</param>
    private void PlayRandom(CompositionSequence anim)
	{
		// The animation re-arms after each finish, looping with a delay from Randomizer.Int(3, 5)
		// until it is stopped.
		AddTimer(Randomizer.Int(3, 5), (t) =>
		{
			anim.ShowAndPlay();
			anim.onFinish = (a) =>
			{
				anim.Hide();
				PlayRandom(anim);
			};
		});
	}

    /// <summary>
    /// Запускает анимацию с рандомным таймером
    /// </summary>
    /// <param name="anim">Анимация, которую необходимо проиграть</param>
    /// <param name="animTimer">Таймер</param>
    /// <returns></returns>
	private Timer PlayRandom(CompositionSequence anim, Timer animTimer)
	{
		animTimer = AddTimer(Randomizer.Int(3, 5), (t) =>
		{
			anim.ShowAndPlay();
			anim.onFinish = (a) =>
			{
				anim.Hide();
				animTimer = PlayRandom(anim, animTimer);
			};
		});
		return animTimer;
	}

    /// <summary>
    /// Запуск/остановка анимации с рандомным таймером
    /// </summary>
    /// <param name="check">Если TRU - запустить анимацию, иначе - остановить</param>
    /// <param name="anim">Анимация</param>
    /// <param name="animTimer">Таймер</param>
	private void ValidateAnimation(bool check, CompositionSequence anim, ref Timer animTimer)
	{
		if (check)
		{
			animTimer = PlayRandom(anim, animTimer);
		}
		else
		{
			anim.StopAndHide();
			if (animTimer != null)
			{
                // Clearing the reference lets the next start create a fresh timer.
                UnityEngine.Object.Destroy(animTimer);
				animTimer = null;
			}
		}
	}

    /// <summary>
    /// Закрыть сцену
    /// </summary>
    /// <param name="close"></param>
	private void Close(MouseResponder close)
	{
		// ignoreMouse also marks the screen as closing. A second Close, such as Escape after OK,
		// returns here.
		if (m_fade.ignoreMouse == true) return;

		// если сцена находится в списке загруженных, убираем её
		if (m_screenStack != null)
		{
			m_screenStack.Pop(this);
		}

		// Controls are disabled after the pop, so no handler can change the profile again.
		m_fade.ignoreMouse = true;
		m_buttonOK.Disable();
		m_buttonCancel.Disable();
		m_sliderMusicVolume.Disable();
		m_sliderSoundVolume.Disable();
		m_fullScreenCheckBox.Disable();
        m_customCursorCheckBox.Disable();
}

    /// <summary>
    /// При нажатии на кнопку "Ок"
    /// </summary>
    /// <param name="responder"></param>
	private void OnBtnOk(MouseResponder responder)
	{
		// The handlers have already written every value to the profile, so OK only needs to save.
		Profiles.current.Save();
		Close(null);
	}

    /// <summary>
    /// При нажатии на кнопку "Отмена"
    /// </summary>
    /// <param name="responder"></param>
	private void OnBtnCancel(MouseResponder responder)
	{
		Profiles.current.options.musicVolume = m_optionValues.music;
		Profiles.current.options.soundVolume = m_optionValues.sound;
		Profiles.current.options.fullScreen  = m_optionValues.fullScreen;
        Profiles.current.options.customCursor = m_optionValues.customCursor;
        // The restored values are applied again, undoing the live changes the sliders made.
        Profiles.current.Apply();

		Close(null);
	}

	private void OnLanguageButton(MouseResponder button)
	{
		App.LoadScreen("language_options");
	}

}
