/*
 * Sets both button-light renderers to the same flash sprite that MenuSprites returns for the given
 * army.
 */
using DG.Tweening;
using UnityEngine;

public class FirstSessionAnim : MonoBehaviour {

	public SpriteRenderer buttonLight1;
	public SpriteRenderer buttonLight2;

	public void SetupArmy (CardArmy army, MenuSprites menuSprites) {
		buttonLight1.sprite = menuSprites.GetButtonFlashSprite (army);
		buttonLight2.sprite = menuSprites.GetButtonFlashSprite (army);
	}
}
