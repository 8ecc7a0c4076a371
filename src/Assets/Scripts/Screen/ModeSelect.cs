/*
 * Lets the current profile pick one of three difficulty types, stored as gameType 0, 1 or 2. Start
 * ticks the box matching the saved type, then hooks handlers that keep exactly one box ticked. The
 * OK button writes the choice to the profile, saves it, seeds a hint count if none exists, and
 * closes the dialog.
 */
using UnityEngine;

/// <summary>
/// Мини-сцена с диалогом выбора типа игры
/// </summary>
public class ModeSelect : RequestDialog<int>
{
    [SerializeField] private CheckBox m_checkBoxVeryCasual;
    [SerializeField] private CheckBox m_checkBoxCasual;
    [SerializeField] private CheckBox m_checkBoxHard;

	[SerializeField] private Button m_buttonOK;


    public override void Start()
    {
        base.Start();

        // проверяем, какой мы выбрали в профиле тип
        if (Profiles.current.options.gameType == 0)
        {
            m_checkBoxVeryCasual.Value = true;
            RefreshDesc();
        }
        else if (Profiles.current.options.gameType == 1) 
        {
            m_checkBoxCasual.Value = true;
            RefreshDesc();
        }
        else if (Profiles.current.options.gameType == 2)
        {
            m_checkBoxHard.Value = true;
            RefreshDesc();
        }
        else
        {
            // -1 (not chosen yet) or any other unknown value preselects the middle option.
            m_checkBoxCasual.Value = true;
            RefreshDesc();
        }
		

        // обработчик нажатия на быструю кнопку
        m_checkBoxVeryCasual.onChange +=
            (a) =>
            {
                // Each handler forces its own box on, even when it is clicked while ticked, so the
                // three boxes never end up all unticked. The other two are set to the opposite.
                m_checkBoxVeryCasual.Value=true;
                m_checkBoxCasual.Value = !m_checkBoxVeryCasual.Value;
                m_checkBoxHard.Value = !m_checkBoxVeryCasual.Value;
                RefreshDesc();
            };

        // обработчик нажатия на кнопку "обычная"
        m_checkBoxCasual.onChange += 
            ( a ) => 
            {
                m_checkBoxCasual.Value = true;
                m_checkBoxVeryCasual.Value = !m_checkBoxCasual.Value;
                m_checkBoxHard.Value = !m_checkBoxCasual.Value;
                RefreshDesc();
            };

        // обработчик нажатия на кнопку "сложная"
        m_checkBoxHard.onChange +=
            ( a ) =>
            {
                m_checkBoxHard.Value = true;
                m_checkBoxVeryCasual.Value = !m_checkBoxHard.Value;
                m_checkBoxCasual.Value = !m_checkBoxHard.Value;
                RefreshDesc();
            };

		// закрыть при нажатии на кнопку "Ок"
		m_buttonOK.onMouseClick += (MouseResponder ok) =>
		{
            if (m_checkBoxVeryCasual.Value)
            {
                Profiles.current.options.gameType = 0;
            }
            else if (m_checkBoxCasual.Value)
            {
                Profiles.current.options.gameType = 1;
            }
            else if(m_checkBoxHard.Value)
            {
                Profiles.current.options.gameType = 2;
            }
            else
            {
					// Reached only if no box is ticked. The main menu treats -1 as not chosen and
					// shows this dialog again on Play.
					Profiles.current.options.gameType = -1;
            }

            Profiles.current.Save();

            // Hints are seeded to 10 only when the key is absent, so changing difficulty later
            // keeps the current count.
            if (!GameState.Has("hints_count"))
            {

                GameState.Set("hints_count", 10.0f);
            }

            Close();
        };
    }

    /// <summary>
    /// Обновление текста с описанием выбранного варианта сложности
    /// </summary>
    private void RefreshDesc()
    {
    }

	public override void FadeIn(float to)
	{
		base.FadeIn(to);
	}
	
	public override void FadeOut()
	{
		base.FadeOut();
	}
}
