/*
 * Shows the deck's card count against the deck size, switches the text material when the deck is
 * full, and plays a text bump and a fading light when asked.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class CardListHeader : MonoBehaviour {	
	public SpriteRenderer bgLight;
	public TextMeshPro deckCardCountText;
	public Material cardCountTextMatNormal, cardCountTextMatFull;
	public float bumpSizeFactor;
	public float bumpDuration;
	
	Tweener bumpAnim;
	CardDeck _deckData;
	/// <summary>
	/// Assigning a deck refreshes the count text and material, and hides the light until
	/// ActivateDeckLight runs.
	/// </summary>
	public CardDeck deckData {
		get {
			return _deckData;
		} set {
			_deckData = value;
			int deckCount = _deckData.CardCount();
			deckCardCountText.text = deckCount + "/" + GameStaticData.deckSize;
			bool deckFull = deckCount == GameStaticData.deckSize;
			deckCardCountText.fontMaterial = deckFull ? cardCountTextMatFull : cardCountTextMatNormal;
			bgLight.gameObject.SetActive(false);
		}
	}
	
	public void HighlightCardCountText() 
	{
		// The previous bump is completed before a new one starts, so repeated calls restart from
		// the normal scale.
		if(bumpAnim != null) {
			bumpAnim.Kill(true);
		}
		// Four yoyo loops scale the text up and back twice, so it ends at its original size.
		bumpAnim = deckCardCountText.transform.DOScale(Vector3.one*bumpSizeFactor, bumpDuration).SetLoops (4, LoopType.Yoyo);
	}
	
	public void ActivateDeckLight()
	{
		bgLight.SetSpriteAlpha(1f);
		// The light is shown only when the deck is exactly full, and then fades out over 1.5
		// seconds.
		bgLight.gameObject.SetActive(deckData.CardCount() == GameStaticData.deckSize);
		bgLight.DOFade(0f, 1.5f).SetEase(Ease.InCubic);
	}
}
