/*
 * Profile picker screen. Clickable "textZone" sprites are collected from its children, and each
 * profile name is placed as a label inside the zone with the same index. The selected zone is
 * marked by setting its opacity to 1. New, Delete and OK open the name dialog, confirm a deletion,
 * or make the selected profile current, post "ProfileChoosed" and save. Zones must be collected
 * before any label is added, because labels are parented by index into _textZones. The screen
 * forces the name dialog whenever no profiles exist.
 */
using System.Collections.Generic;
using UnityEngine;
using Actions;

public class ProfilesScreen : Screen {
	public Button m_btnNew = null;
	public Button m_btnOk = null;
	public Button m_btnDelete = null;
	public ColorPlane m_fade = null;
	const int _maxProfiles = 6;
	
	List<TextMesh> _labels = new List<TextMesh>();
	List<Sprite> _textZones = new List<Sprite>();
	int _selectedIndex = -1;
	
	public override void Start() {
		base.Start();
		
		// Zones are kept in GetObjects order, and label i always sits in zone i. Clicking a zone
		// selects it only when it holds a TextMesh child, so empty zones ignore clicks.
		foreach (var sprite in this.GetObjects<Sprite>()) {
    		if (sprite.name.Contains("textZone")) {
        		_textZones.Add(sprite);
        		sprite.onMouseClick += delegate(MouseResponder responder) {
    				if (responder.GetObject<TextMesh>(string.Empty) != null) {
        				Select(_textZones.IndexOf(responder as Sprite));
    				}
        		};
    		}
		}

		m_btnNew.onMouseClick += delegate(MouseResponder btnNew) {
			// At most six profiles are allowed. When the list is empty, the name dialog is opened
			// with Cancel disabled.
			if (_labels.Count < _maxProfiles) {
				if (_labels.Count == 0) {
					ShowNewProfileScreen(true);
				} else {
					ShowNewProfileScreen(false);
				}
			}
			else {
				MessageDialog.DoShow("message_dialog", Localization.GetString ("profile_many_players"));				
			}
		};
		
		m_btnDelete.onMouseClick += delegate(MouseResponder btnDelete) {
			if (_labels.Count > 0 && _selectedIndex != -1) {
				string dialogName = App.isPhone ? "yesno_dialog_mobile" : "yesno_dialog";
				RequestDialog<bool>.DoShow (dialogName, delegate(RequestDialog<bool> dialog) {
					// After a confirmed delete, the remaining labels are moved into the leading
					// zones and the first one is selected. If none remain, the selection is
					// cleared and "LastProfileDelete" is posted.
					if (dialog.result) {
						DeleteLabel (_selectedIndex);
						ResortLabels ();
						if (_labels.Count > 0) {
							Select (0);
						} else {
							Unselect ();							
							NotificationCenter.Post ("LastProfileDelete", this);
						}
					}
					// This check runs whatever the dialog answer, so an empty list always reopens
					// the name dialog without Cancel.
					if (_labels.Count == 0) {
						ShowNewProfileScreen (true);
					}
				}, 
				Localization.GetString ("profile_want_delete"));
			}
		};
		
		m_btnOk.onMouseClick += delegate(MouseResponder btnOk) {
			// Relies on a label being selected, since _selectedIndex indexes _labels directly.
			Profiles.SetCurrent(_labels[_selectedIndex].text);
			Profiles.ApplyCurrent();
			
			NotificationCenter.Post("ProfileChoosed", this);
			
			Profiles.Save();
			Close();
		};
		
		foreach (string profile in Profiles.GetProfileNames()) {
			AddLabel(profile);
		}
		
		// Preselects the label whose text matches the current profile's name.
		for (int index = 0; index < _labels.Count; ++index) {
			if (Profiles.current != null && Profiles.current.name == _labels[index].text) {
				Select(index);
			}			
		}
		
		if (_labels.Count == 0) {
			ShowNewProfileScreen(true);			
		}
	}
	
	/// <summary>
	/// The index must be below the number of text zones. The label is centred in its zone, one unit
	/// forward on z, and drawn in white.
	/// </summary>
	TextMesh CreateText(string text, int index, string fontName) {
		TextMesh label = text.CreateTextMesh(fontName, 10f, false, 0f, string.Empty);
		label.transform.parent = _textZones[index].transform;
		label.lineSpacing = 0.7f;
		if (App.isPhone) {
			label.transform.localScale = Vector3.one;
		}
		label.transform.localPosition = new Vector3(0,0,-1);
		label.GetComponent<Renderer>().material.color = new Color32(255, 255, 255, 255);			
		
		return label;
	}
	
	/// <summary>
	/// The new label goes into the next free zone and becomes the selection before being registered
	/// with Profiles.
	/// </summary>
	void AddLabel(string text) {
		_labels.Add(CreateText(text, _labels.Count, "nrkis"));
		Select(_labels.Count - 1);
		Profiles.AddProfile(text, false);
	}
	
	/// <summary>
	/// Later labels shift down one index, so ResortLabels must run afterwards to move them into
	/// matching zones. The first remaining profile becomes current.
	/// </summary>
	void DeleteLabel(int index) {
		Profiles.Remove(_labels[index].text);
		DestroyImmediate(_labels[index].gameObject);
		_labels.RemoveAt(index);
		if (_labels.Count > 0) {
			Profiles.SetCurrent(_labels[0].text);
		} 
	}
	
	/// <summary>
	/// Hides the previous zone's highlight before marking the new one.
	/// </summary>
	void Select(int index) {
		if (_selectedIndex != -1) {
			_textZones[_selectedIndex].opacity = 0f;			
		}
		_selectedIndex = index;
		_textZones[index].opacity = 1f;
	}
	
	/// <summary>
	/// Comparison is case-insensitive and trims only the new name, so "anna " matches an existing
	/// "Anna".
	/// </summary>
	bool IsExistName(string name) {
		name = name.Trim();
		
		foreach (TextMesh label in _labels) {
			if (name.ToUpper() == label.text.ToUpper()) {
				return true;
			}
		}
		
		return false;
	}
	
	void ShowNewProfileScreen(bool isDisableCancel) {
		RequestDialog<string>.DoShow("newProfile", delegate(RequestDialog<string> dialog) {
			// An empty result means the dialog was cancelled. Duplicate names show a message
			// instead of being added.
			if (dialog.result != string.Empty) {
				if (IsExistName(dialog.result)) {
					MessageDialog.DoShow("message_dialog", Localization.GetString("profile_name_taken"));										
				}
				else {
					AddLabel(dialog.result);
				}
			}
		}, null, isDisableCancel);		
	}
	
	void Unselect() {
		if (_selectedIndex != -1) {
			_textZones[_selectedIndex].opacity = 0f;
			_selectedIndex = -1;
		}
	}
	
	void ResortLabels() {
		for (int index = 0; index < _textZones.Count; ++index) {
			if (_labels.Count <= index) {
				break;
			}
			_labels[index].transform.parent = _textZones[index].transform;
			_labels[index].transform.localPosition = new Vector3(0f, 0f, -1f);
		}
	}
	
	public override void OnResignTop() {
		FadeOut();
		base.OnResignTop ();
	}
	
	public override void OnBecameTop() {
		FadeIn();
		base.OnBecameTop ();
	}
	
	/// <summary>
	/// m_fade.ignoreMouse doubles as the closed flag, so later calls return early once the screen
	/// has been popped. The buttons are disabled so no further clicks act.
	/// </summary>
	void Close() {
		if (m_fade != null && m_fade.ignoreMouse) {
			return;	
		}
		if (m_screenStack != null) {
			m_screenStack.Pop(this);
		}
		if (m_fade != null) {
			m_fade.ignoreMouse = true;
		}
		m_btnDelete.Disable ();
		m_btnNew.Disable ();
		m_btnOk.Disable ();
	}
}
