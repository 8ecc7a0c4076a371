/*
 * Dialog that asks for a profile name and returns it as its string result. An empty string means
 * cancel. Input accepts only letters and digits. With no current profile, the field starts with a
 * localised placeholder that the first edit strips. OK is enabled only while the text is
 * non-empty, and losing focus with text commits it.
 */
using System;
using UnityEngine;

public class NewProfileScreen : RequestDialog<string> {
	[SerializeField]
	Button m_btnOk = null;
	
	[SerializeField]
	Button m_btnCancel = null;
	
	[SerializeField]
	TextEdit m_textEdit = null;

	[SerializeField]
	TextMesh m_enterYourNameTitle = null;
	
	[SerializeField]
	Sprite m_layerNameSelection = null;
	
	[SerializeField]	Sprite m_background = null;
	
	bool m_ignoreTextUpdate = false;
	
	public override void Start() {
		base.Start();
		// A true m_userInfo value disables Cancel, so the user must enter a name.
		if (m_userInfo != null && (bool)m_userInfo) {
			m_btnCancel.Disable ();
		}
		m_btnCancel.onMouseClick += delegate(MouseResponder cancel) {
			// ProfilesScreen treats the empty string as "no new profile".
			result = string.Empty;
			Close();
		};
		
		m_btnOk.onMouseClick += delegate(MouseResponder ok) {
			result = m_textEdit.Text;
			Close();
		};
		
		
		
		// Losing focus with some text entered commits that text like OK does.
		m_textEdit.onFocusOut += delegate(TextEdit text) {
			m_textEdit.editField.onMouseClick(m_textEdit.editField); // hack
			if ( text.Text.Length > 0 ) {
				result = text.Text;
				Close();	
			}
		};
		
		m_textEdit.SymbolValidating += delegate(char c) {
			return Char.IsLetterOrDigit(c);
		};
		
		// The placeholder is shown only when no profile exists yet; otherwise the name highlight
		// is hidden and OK starts disabled.
		bool firstChange = Profiles.current == null;
		if (firstChange) {
			m_textEdit.Text = Localization.GetString ("profile_name");
		}
		else {
			m_layerNameSelection.Hide ();
			m_btnOk.Disable ();
		}
		
		m_textEdit.onTextChange += delegate(TextEdit text) {
			// The first edit drops the placeholder prefix. For example, with a 6-character
			// placeholder, typing "a" yields 7 characters and Substring(6) leaves "a".
			if (firstChange) {
				int count = Localization.GetString("profile_name").Length;
				firstChange = false;
				m_layerNameSelection.Hide();
				text.Text = text.Text.Length < count ? "" : text.Text.Substring(count);
			}
			
			// A lone space is cleared, and the flag silences the typing sound for the change event
			// that clearing raises.
			if ( text.Text.Length == 1 && text.Text == " " ) {
				m_ignoreTextUpdate = true;
				text.Text = "";
			}
			else {
				if ( !m_ignoreTextUpdate ) {
					AudioSystem.PlaySound("common/print_letter");
				} 
				m_ignoreTextUpdate = false;
			}
			m_btnOk.enabled = text.Text.Length > 0;
		};
		m_enterYourNameTitle.text = Localization.GetString ("enter_your_name");
	}
	
	/// <summary>
	/// The buttons are disabled after closing so a second click cannot set the result again.
	/// </summary>
	protected override void Close() {
        base.Close();
		m_btnOk.Disable();
		m_btnCancel.Disable();
	}
}
