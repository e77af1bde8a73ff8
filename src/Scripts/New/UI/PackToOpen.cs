/*
 * Drives one booster pack sprite in the shop. SetupPack assigns its four sprites and flash colour,
 * UpdatePack swaps between the in-box and out-of-box look and collider size, and a click is handed
 * to the manager through TryOpenBooster. While openingPackAnim is true, UpdatePack and
 * SetupForDragging do nothing, so StartOpenPackAnim sets the look before raising the flag, and
 * CancelOpening or EndOpenPackAnim lower it again.
 */
using DG.Tweening;
using UnityEngine;

public class PackToOpen : MonoBehaviour {
	public ShopManager manager;
	public SpriteRenderer packImage,bgFlash;
	public BoxCollider2D packCollider;
	public float timeToReturnToBox;
	Sprite packUpSprite,packDownSprite,packFlashUpSprite,packFlashDownSprite;

	
	/// <summary>
	/// Layer given to the pack and flash sprites while dragged or opening.
	/// </summary>
	int AboveShaderLayer = 20;
	int DefaultLayer;
	int packSpriteIndex;
	bool animFlag;
	Tweener shakeAnim;
	Vector2 colliderUpSize = new Vector2(2f, 3.4f);
	Vector2 colliderDownSize = new Vector2(2f, 2f);
	Vector3 originalScale;
	public bool openingPackAnim { get; set; }	

	
	// Use this for initialization
	void Awake () {
		// Scale captured once so StopShake's enlargement can be undone by ResetScale.
		originalScale = transform.localScale;
	}

	public void SetupPack (bool flashOn,Sprite packUpSprite,Sprite packDownSprite,Sprite packFlashUpSprite,Sprite packFlashDownSprite,
	bool legendaryFound) {
		openingPackAnim = false;
		if (shakeAnim != null)
			shakeAnim.Kill(false);
		this.packUpSprite = packUpSprite;
		this.packDownSprite = packDownSprite;
		this.packFlashUpSprite = packFlashUpSprite;
		this.packFlashDownSprite = packFlashDownSprite;
		// Restores full alpha, undoing the fade from StopShake when a pack is set up again.
		packImage.SetSpriteAlpha(1f); 
		bgFlash.SetSpriteAlpha(1f);
		UpdatePack(false);
		bgFlash.color = legendaryFound ? manager.afterLegendaryBoosterColor : manager.preLegendaryBoosterColor;
		bgFlash.gameObject.SetActive(flashOn);
		SetupForDragging(false);
	}
	
	public void UpdatePack (bool outOfBox) {
		if (openingPackAnim) return;
		bgFlash.sprite = (outOfBox ? packFlashUpSprite : packFlashDownSprite);
		packImage.sprite = (outOfBox ? packUpSprite : packDownSprite);
		packCollider.size = (outOfBox ? colliderUpSize:colliderDownSize);
		if (outOfBox)
			manager.PlaySound(ShopSounds.BoosterSelect);
	}
	
	public void StartOpenPackAnim () {
		SetupForDragging(true);
		UpdatePack(true);
		openingPackAnim = true;
		// Each shake cycle lasts 1.7 seconds and loops forever in yoyo; OnStepComplete fires at
		// each cycle end, so the open sound repeats every 1.7 seconds until the tween is killed.
		shakeAnim = transform.DOShakePosition(1.7f, new Vector3(0.2f, 0.05f, 0f), 20, 90, false, true).SetLoops(-1, LoopType.Yoyo).OnStepComplete(PlayBoosterOpenSound);
	}
	
	public void PlayBoosterOpenSound () {
		manager.PlaySound(ShopSounds.BoosterOpen);
	}
	
	public void StopShake () {
		if (shakeAnim != null)
			shakeAnim.Kill(false);
		// Grows to 1.1 times the original scale over one second, then snaps back, while both
		// sprites fade out in 0.3 seconds.
		transform.DOScale(originalScale * 1.1f, 1f).OnComplete(ResetScale);
		packImage.DOFade(0f, 0.3f);
		bgFlash.DOFade(0f, 0.3f);
	}
	
	public void CancelOpening () {
		// The flag is cleared first, otherwise SetupForDragging and the UpdatePack inside
		// FinishedBackToBox would return early.
		openingPackAnim = false;
		if (shakeAnim != null)
			shakeAnim.Kill(false);
		ResetScale();
		SetupForDragging(false);
		FinishedBackToBox();
	}

	void ResetScale () {
    	transform.localScale = originalScale;
	}
	
	public void EndOpenPackAnim () {
		openingPackAnim = false;
		if (shakeAnim != null)
			shakeAnim.Kill(false);
		gameObject.SetActive(false);
	}
	
	// ----------------------
	//  Dragging and clicking
	// ----------------------
	public void OnMouseDown () {
		if (animFlag) return;
		if (manager.CanDragPack()) {
			UpdatePack(true);
 			SetupForDragging(true);
		}
	}
	
	public void OnMouseExit () {
		SetupForDragging(false);
        FinishedBackToBox();
	}
	
	public void OnMouseUpAsButton () {
		manager.TryOpenBooster(this);
	}
	
	// ------------------
	//  Utility functions
	// ------------------
	
	 
	public void SetupForDragging (bool draggingOn) {
		if (openingPackAnim) return;
		packImage.gameObject.layer = (draggingOn ? AboveShaderLayer : DefaultLayer);
		bgFlash.gameObject.layer = (draggingOn ? AboveShaderLayer : DefaultLayer);
	}

	void FinishedBackToBox () {
		UpdatePack(false);
		animFlag = false;
	}
}
