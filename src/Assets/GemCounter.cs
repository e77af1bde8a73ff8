/*
 * Shows a gem count in a label, either set at once or counted from an old to a new value by a
 * DOTween tween whose callback rounds each float step; SetLayer moves every visible part onto one
 * render layer.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class GemCounter : MonoBehaviour {

	public TextMeshPro gemCounterText;
	public SpriteRenderer bg;
	public SpriteRenderer iconLight;
	public SpriteRenderer icon;
	public float timeToUpdateCounter;

	Tweener animHandler;

	public void UpdateGemCounter(int newValue) {
		gemCounterText.text = newValue.ToString ();
	}

	public void UpdateGemCounter(int oldValue, int newValue) {

		// Kills any running count first, so two tweens never write the label at the same time.
		if (animHandler != null)
			animHandler.Kill ();

		gemCounterText.text = oldValue.ToString ();

		if (newValue != oldValue)
			animHandler = DOTween.To (SetGemValue, oldValue, newValue, timeToUpdateCounter);
	
	}

	void SetGemValue(float newValue) {
		gemCounterText.text =  Mathf.RoundToInt(newValue).ToString ();
	}

	public void SetLayer(int layer) {
		gemCounterText.gameObject.layer = layer;
		bg.gameObject.layer = layer;
		icon.gameObject.layer = layer;

		if (iconLight != null)
			iconLight.gameObject.layer = layer;
	}

}
