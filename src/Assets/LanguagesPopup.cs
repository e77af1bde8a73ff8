/*
 * Language picker: on Start it lists the localization system's languages, labels one button per
 * language with a localized name and hides any surplus buttons. A click switches the current
 * language by index, refreshes which button shows as pressed and runs the callback given to
 * SetupAction. Button i always maps to languages[i], so the list order from LocalizationManager
 * fixes that mapping.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using System;

public class LanguagesPopup : MonoBehaviour {
	public List<ClickButtonNavigationSwitchableInt> langButtons;
	List<string> languages;
	Action onLanguageChanged;
	// Use this for initialization
	void Start () {
		this.languages = LocalizationManager.GetAllLanguages ();
		string debugString = "Found " + languages.Count + " languages: ";
		for (int i = 0; i < languages.Count; i++){
			debugString += languages [i] + ",";			
		}
		Debug.Log (debugString);


		for (int i = 0; i < langButtons.Count; i++) {
			if (i < languages.Count) {
				// The lookup key uses only the text before the first space, e.g. "English (US)"
				// looks up ".../LanguageName/English".
				string[] parts = languages [i].Split (' ');
				string langCode = parts [0];
				Debug.Log ("Trying to get localized name for languages " + languages [i] + ", langCode = " + langCode);

				langButtons[i].buttonText.text = ScriptLocalization.Get("MainMenu/Settings/LanguageName/" + langCode);
				langButtons [i].gameObject.SetActive (true);
			} else {
				langButtons [i].gameObject.SetActive (false);
			}
		}
		UpdateButtonsPressed ();
	}

	public void ClickClosePopup() {
		Destroy (this.gameObject);
	}

	public void SetupAction(Action onLanguageChanged) {
		this.onLanguageChanged = onLanguageChanged;
	}

	public void ClickChangeLanguage(int targetLangIndex) {
		Debug.Log ("ClickChangeLanguage, with CurrentLanguage " + LocalizationManager.CurrentLanguage + " and targetLangIndex " + targetLangIndex);

		// Guards against clicks before Start has filled the list, or an index past its end.
		if (this.languages == null || targetLangIndex >= languages.Count){
			Debug.LogError ("languages doesn't have enough elements");
			return;
		}

		string langName = languages [targetLangIndex];
		if (LocalizationManager.HasLanguage (langName)) {
			LocalizationManager.CurrentLanguage = langName;
			UpdateButtonsPressed ();
			if (this.onLanguageChanged != null)
				onLanguageChanged();
		} else {
			Debug.LogWarning ("Can't find " + langName );
		}
	}

	void UpdateButtonsPressed() {
		for (int i = 0; i < langButtons.Count; i++) {
			// Hidden buttons are skipped, so only visible ones get a pressed state.
			if (langButtons[i].gameObject.activeSelf && i < languages.Count)
				langButtons[i].pressedState = LocalizationManager.CurrentLanguage == languages [i];
		}
	}
}
