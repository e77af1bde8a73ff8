/*
 * Opens the inherited confirmation popup with a configured duration and shows the given error
 * message.
 */
using TMPro;
using UnityEngine;


public class ErrorPopup : ConfirmationPopup {

	public TextMeshPro errorMsgText;
	public float timeToOpen;

	public void DisplayError (string errorMsg) {
		gameObject.SetActive (true);
		StartCoroutine (OpenPopup (timeToOpen));
		errorMsgText.text = errorMsg;
	}
}
