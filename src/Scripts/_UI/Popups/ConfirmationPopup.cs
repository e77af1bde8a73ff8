/*
 * A popup that scales open from a start position while a coroutine waits for a close call. Both
 * close methods shrink it, and the int variant also records which button was pressed for
 * GetButtonValue. The object deactivates when the shrink finishes, unless an open was requested in
 * the meantime.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class ConfirmationPopup : MonoBehaviour {

	public Transform startPos;
	private bool waitingConfirmation;
	private float timeToClose;
	private int buttonValue;
	private Tweener scaleAnim;
	private bool animFlag;
	private bool lastOrderOpen;
	private Vector3 openScale = Vector3.one;
	private Vector3 closedScale = Vector3.one * 0.1f;

	public IEnumerator OpenPopup (float timeToOpen){
		gameObject.SetActive (true);
		lastOrderOpen = true;
		if (scaleAnim != null) {
			scaleAnim.Kill();
		}
		Debug.Log("Opening confirmation popup");
		transform.localScale = closedScale;
		transform.position = startPos.position;
		scaleAnim = transform.DOScale (openScale, timeToOpen).SetEase(Ease.OutCubic).OnComplete(FinishedAnim);
		waitingConfirmation = true;
		timeToClose = timeToOpen;
		animFlag = true;
		// Polls every 0.1 s, so a caller yielding on this coroutine resumes shortly after
		// ClosePopup or ClosePopupInt clears the flag.
		while (waitingConfirmation) {
			yield return new WaitForSeconds (0.1f);
		}
		Debug.Log("Finished confirmation popup");
	}

	public void ClosePopup ( ) {
		// animFlag stays true until the open tween completes, so close requests made while the
		// popup is opening are ignored.
		if(scaleAnim!= null && animFlag){
			return;
		}
		lastOrderOpen = false;
		scaleAnim = transform.DOScale (closedScale, timeToClose).SetEase(Ease.OutCubic).OnComplete(FinishCloseAnim);
		waitingConfirmation = false;
	}

	public void ClosePopupInt ( int buttonValue) {
		if(scaleAnim!= null && animFlag){
			return;
		}
		lastOrderOpen = false;
		this.buttonValue = buttonValue;
		scaleAnim = transform.DOScale (closedScale, timeToClose).SetEase(Ease.OutCubic).OnComplete(FinishCloseAnim);
		waitingConfirmation = false;
	}

	public int GetButtonValue(){
		return buttonValue;
	}

	private void FinishCloseAnim ( ) {
		animFlag = false;
		if(lastOrderOpen == false){
			gameObject.SetActive (false);
		}
	}

	private void FinishedAnim ( ) {
		animFlag = false;
		gameObject.SetActive (false);
		gameObject.SetActive (true);
	}
}
