/*
 * Plays a fatigue card animation as a coroutine. The card appears tiny at the deck with its back
 * showing, grows, then flies to the drawn position while turning on Y, and switches to its front
 * when it is edge-on halfway through the turn. After holding on screen, it shrinks away, and the
 * coroutine ends only once that shrink time has passed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;

public class FatigueCard : MonoBehaviour {

    public SpriteRenderer fatigueImage;
    public SpriteRenderer cardBack;
    public TextMeshPro descText;
    public TextMeshPro damageText;

    /// <summary>
    /// Timings are in seconds, and the whole sequence lasts creationTime + timeToDraw + timeToShow
    /// + creationTime, which is 1.7 s with these values.
    /// </summary>
    float creationTime = 0.2f;
    float timeToDraw = 0.3f;
    float timeToShow = 1;

    public IEnumerator DrawFatigue(Vector2 deckPos, Vector2 cardDrawnPos, int damageValue)
    {
        transform.localScale = Vector3.one * 0.01f;
        transform.position = deckPos;
        damageText.text = damageValue.ToString();
        SetVisibility(false);

        transform.DOScale(new Vector3(0.65f,0.65f,0.65f), creationTime);

        transform.DOScale(Vector3.one, timeToDraw).SetEase(Ease.OutQuart).SetDelay(creationTime);        
        transform.DOMove(cardDrawnPos, timeToDraw).SetEase(Ease.OutQuart).SetDelay(creationTime);      
        // At 90 degrees the card is edge-on, so swapping faces in OnComplete hides the change.
        transform.DORotate(new Vector3(0,90,0), timeToDraw/2, RotateMode.Fast).SetEase(Ease.Linear).SetDelay(creationTime).OnComplete(FinishCardDrawRotation);
        transform.DORotate(Vector3.zero, timeToDraw/2, RotateMode.Fast).SetEase(Ease.Linear).SetDelay(timeToDraw/2 + creationTime);
        
        yield return new WaitForSeconds(timeToDraw + creationTime + timeToShow);
        transform.DOScale(Vector3.zero, creationTime);

        yield return new WaitForSeconds(creationTime);
    }

    void SetVisibility(bool frontSide)
    {
        fatigueImage.gameObject.SetActive(frontSide);
        descText.gameObject.SetActive(frontSide);
        damageText.gameObject.SetActive(frontSide);
        cardBack.gameObject.SetActive(!frontSide);
    }

    void FinishCardDrawRotation()
    {
        SetVisibility(true);
    }
}
