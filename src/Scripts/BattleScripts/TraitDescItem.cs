/*
 * Fills one trait box with a title and description, and animates it growing out from a start point
 * to its place. Awake records the box's layout position as the default target. ShowItem kills any
 * earlier move and scale tweens before starting new ones.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class TraitDescItem : MonoBehaviour {
	public TextMeshPro abilityName, abilityDesc;
	public SpriteRenderer bg;
	private Vector2 targetPos;
	private Tweener moveAnim, scaleAnim;

	void Awake() {
		targetPos = this.transform.localPosition;
	}

	public void LoadTrait(DefinedTrait ability, int magicResistance) {
		abilityName.text = GameStaticData.TraitNameToString(ability);
		if(ability == DefinedTrait.magicResistance && magicResistance > 0) {
			// For example, a resistance of 3 gives the trait name followed by " 3"; a value of 0
			// leaves the bare name.
			abilityName.text = GameStaticData.TraitNameToString(ability) + " " + magicResistance;
		}
		abilityDesc.text = GameStaticData.GetTraitDesc(ability);
	}

	/// <summary>
	/// This is used when you just want to display non-trait text, like for the backup tips
	/// </summary>
	/// <param name="titleString">Title string.</param>
	/// <param name="descString">Desc string.</param>
	public void LoadNonTrait(string titleString, string descString) {
		abilityName.text = titleString;
		abilityDesc.text = descString;
	}

	public void ShowItem(float timeToDisplay, float delay, Vector2 startPos, Vector3 openBoxSize) {
		StopItemAnim();
		ShowItemAnim(timeToDisplay, delay, startPos, targetPos, openBoxSize);
	}

	public void ShowItem(float timeToDisplay, float delay, Vector2 startPos, Vector2 targetPos, Vector3 openBoxSize) {
		StopItemAnim();
		ShowItemAnim(timeToDisplay, delay, startPos, targetPos, openBoxSize);
	}

	private void ShowItemAnim(float timeToDisplay, float delay, Vector2 startPos, Vector2 targetPos, Vector3 openBoxSize) {
		abilityName.gameObject.SetActive(true);
		abilityDesc.gameObject.SetActive(true);
		// Starts at 0.01 scale, so the box appears to grow from the start point.
		transform.localScale = Vector3.one * 0.01f;
		// The start point is set in world space, while the target is a local position.
		transform.position = startPos;
		moveAnim = transform.DOLocalMove(targetPos, timeToDisplay, false).SetDelay(delay);
		scaleAnim = transform.DOScale(openBoxSize, timeToDisplay).SetDelay(delay);
	}

	private void StopItemAnim() {
		moveAnim.Kill();
		scaleAnim.Kill();
	}
}
