/*
 * Shows the text given to DoShow as its question. Yes closes with result true and No with false,
 * and the result is set before Close hands it to the caller.
 */
using UnityEngine;

/// <summary>
/// Asks a question, answered Yes or No
/// </summary>
public class YesNoDialog : RequestDialog<bool>
{
	[SerializeField] private TextMesh m_question;
	[SerializeField] private Button m_btnYes;
	[SerializeField] private Button m_btnNo;

	public override void Start()
	{
		base.Start();
		m_question.text = m_text;
		m_btnYes.onMouseClick += (MouseResponder yes) =>
		{
			result = true;
			Close();
		};
		m_btnNo.onMouseClick += (MouseResponder no) =>
		{
			result = false;
			Close();
		};
	}
}
