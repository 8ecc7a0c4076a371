using System.IO;

using UnityEngine;

/// <summary>
/// Диалог опции для ios
/// </summary>
public class OptionsScreenIos : Screen
{
	[SerializeField] private ColorPlane m_fade;				// чернота
	[SerializeField] private Button m_buttonOK;				// кнопка "Ок"
	[SerializeField] private Button m_buttonCancel;			// кнопка "Отмена"
	[SerializeField] private ScrollBar m_sliderMusicVolume;	// полоска с громкостью мызыки
	[SerializeField] private ScrollBar m_sliderSoundVolume;	// полоска с громкостью звуков
	[SerializeField] private ScrollBar m_sliderAmbientVolume;	// полоска с громкостью звуков
	[SerializeField] private ScrollBar m_sliderVoiceVolume;	// полоска с громкостью звуков
	[SerializeField] private CheckBox m_checkBoxRegular;	// вкл. обычной сложности
	[SerializeField] private CheckBox m_checkBoxCasual;	// вкл. любительской сложности
	[SerializeField] private CheckBox m_checkBoxExpert;	// вкл. сложной сложности

	struct OptionValuesIos
	{
		public float music;
		public float sound;
		public float interNoise;
		public float voice;
	}

	private OptionValuesIos m_optionValues = new OptionValuesIos();	// объект с типом Опции

	private int m_result;	// результат
	AudioItem m_sliderSound;	// AudioItem звука скролла


	public override void Awake()
	{
		base.Awake();

		m_buttonOK.onMouseClick += OnBtnOk;
		m_buttonCancel.onMouseClick += OnBtnCancel;
	}

	public override void Start()
	{
		base.Start();

		m_sliderMusicVolume.Value = Profiles.current.options.musicVolume;					// установить значение для скролла музыки
		m_sliderSoundVolume.Value = Profiles.current.options.soundVolume;					// установить значение для скролла звуков
		// The ambient slider is backed by interNoiseVolume.
		m_sliderAmbientVolume.Value = Profiles.current.options.interNoiseVolume;				// установить значение для скролла звуков
		m_sliderVoiceVolume.Value = Profiles.current.options.voiceVolume;				// установить значение для скролла звуков

		// Snapshot for Cancel. Only the four volumes are kept, because gameType is written only on
		// OK.
		m_optionValues.music = m_sliderMusicVolume.Value;					// установить настройки для музыки
		m_optionValues.sound = m_sliderSoundVolume.Value;					// установить настройки для засуков
		m_optionValues.interNoise = m_sliderAmbientVolume.Value;				// установить настройки для засуков
		m_optionValues.voice = m_sliderVoiceVolume.Value;				// установить настройки для засуков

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

		m_sliderAmbientVolume.onChange += (ScrollBar sender) =>	// обработчик смены значения полоски громкости звуков
		{
			Profiles.current.options.interNoiseVolume = sender.Value;					// устанавливаем настройку громкости звука
			AudioSystem.InternoiseVolume = sender.Value;									// установка значения громкости звука
			m_sliderSound.volume = sender.Value;									// установка значения громкости звука ползунка
			m_sliderSound.Continue();												// воиспроизвести звук для ползунка
		};

		m_sliderVoiceVolume.onChange += (ScrollBar sender) =>	// обработчик смены значения полоски громкости звуков
		{
			Profiles.current.options.voiceVolume = sender.Value;					// устанавливаем настройку громкости звука
			AudioSystem.VoiceVolume = sender.Value;									// установка значения громкости звука
			m_sliderSound.volume = sender.Value;									// установка значения громкости звука ползунка
			m_sliderSound.Continue();												// воиспроизвести звук для ползунка
		};

		// задаем тип игры по обозначеным флагам
		if (Profiles.current.options.gameType == 0)
		{
			m_checkBoxRegular.Value = true;
		}
		else if (Profiles.current.options.gameType == 1)
		{
			m_checkBoxCasual.Value = true;
		}
		else if (Profiles.current.options.gameType == 2)
		{
			m_checkBoxExpert.Value = true;
		}
		else
		{
			m_checkBoxRegular.Value = true;
		}

		// обработчик нажатия на кнопку "обычная"
		m_checkBoxRegular.onChange +=
			(a) =>
			{
				// The clicked box is forced back on, so it can't be unchecked. This keeps exactly
				// one difficulty selected.
				m_checkBoxRegular.Value = true;
				m_checkBoxCasual.Value = !m_checkBoxRegular.Value;
				m_checkBoxExpert.Value = !m_checkBoxRegular.Value;
				// m_result tracks the selection live, but OK recomputes it anyway.
				m_result = GetResult();
			};

		// обработчик нажатия на кнопку "любительская"
		m_checkBoxCasual.onChange +=
			(a) =>
			{
				m_checkBoxCasual.Value = true;
				m_checkBoxRegular.Value = !m_checkBoxCasual.Value;
				m_checkBoxExpert.Value = !m_checkBoxCasual.Value;
				m_result = GetResult();
			};

		// обработчик нажатия на кнопку "эксперт"
		m_checkBoxExpert.onChange +=
			(a) =>
			{
				m_checkBoxExpert.Value = true;
				m_checkBoxRegular.Value = !m_checkBoxExpert.Value;
				m_checkBoxCasual.Value = !m_checkBoxExpert.Value;
				m_result = GetResult();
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
		// ignoreMouse also marks the screen as closing, so repeated Close calls return here.
		if (m_fade.ignoreMouse == true) return;

		// если сцена находится в списке загруженных, убираем её
		if (m_screenStack != null)
		{
			m_screenStack.Pop(this);
		}

		m_fade.ignoreMouse = true;
		m_buttonOK.Disable();
		m_buttonCancel.Disable();
		m_sliderMusicVolume.Disable();
		m_sliderSoundVolume.Disable();
		m_sliderAmbientVolume.Disable();
		m_sliderVoiceVolume.Disable();
	}

    /// <summary>
    /// При нажатии на кнопку "Ок"
    /// </summary>
    /// <param name="responder"></param>
	private void OnBtnOk(MouseResponder responder)
	{
		// Recomputed from the boxes, so the result is right even if no box was clicked.
		m_result = GetResult();
		Profiles.current.options.gameType = m_result;
		Profiles.current.Save();
		Close(null);
	}

    /// <summary>
    /// При нажатии на кнопку "Отмена"
    /// </summary>
    /// <param name="responder"></param>
	private void OnBtnCancel(MouseResponder responder)
	{
		// Only the volumes are restored. gameType is untouched on Cancel because only OK writes
		// it.
		Profiles.current.options.musicVolume		= m_optionValues.music;
		Profiles.current.options.soundVolume		= m_optionValues.sound;
		Profiles.current.options.interNoiseVolume	= m_optionValues.interNoise;
		Profiles.current.options.voiceVolume		= m_optionValues.voice;
		Profiles.current.Apply();

		Close(null);
	}

    /// <summary>
    /// Определить тип игры по флагу
    /// </summary>
    /// <returns></returns>
	private int GetResult()
	{
		// Check order decides the result if several boxes are set. -1 is returned only when none
		// is set.
		if (m_checkBoxRegular.Value) return 0;

		if (m_checkBoxCasual.Value) return 1;

		if (m_checkBoxExpert.Value) return 2;

		return -1;
	}
}
