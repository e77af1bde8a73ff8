/*
 * Scales the object's x to show a fill fraction: the value maps linearly onto 0..maxLength, values
 * above 1 clamp to maxLength and 0 or below give 0, e.g. 0.5 gives maxLength/2.
 */
using UnityEngine;
using DG.Tweening;

public class LevelBar : MonoBehaviour {

	public SpriteRenderer barSprite;
	public float maxLength;

	public void SetBarPercentage(float newValue) {
		this.transform.localScale = new Vector2 (GetScaledBarSize (newValue), this.transform.localScale.y);
	}

	public float GetScaledBarSize(float normalizedValue) {
		float size = 0f;

		if (normalizedValue > 1f)
			size = maxLength;

		if (normalizedValue > 0 && normalizedValue <= 1)
			size = maxLength * normalizedValue;

		return size;
	}
}
