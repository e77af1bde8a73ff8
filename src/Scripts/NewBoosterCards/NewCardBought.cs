/*
 * Drives one bought card through its reveal. The card flies in face down while growing from near
 * zero to hiddenCardSize, and it becomes clickable only when that tween completes. A click turns
 * it a quarter-turn to edge-on, swaps the back for the face, turns it back while it grows to
 * unhiddenCardSize, then settles it to unit scale after a delay and reports to NewCardsManager.
 * RecallCard shrinks the card to zero at a target point and then deactivates it.
 */
using DG.Tweening;
using UnityEngine;

public class NewCardBought : BasicCardScript
{
    public SpriteRenderer cardBack;
    public SpriteRenderer cardBackIcon;
    public SpriteRenderer cardBackLight;
    public SpriteRenderer cardTouchedLight;
    public BoxCollider2D boxCollider;
    public GameObject newText;
    public bool newCardLabelVisible = true;
    private NewCardsManager manager;
    private bool clickableFlag;
    private bool displayingBigFlag;
    private Tweener moveTweener;
    private Tweener scaleTweener;

    /// <summary>
    /// Stops recall tweens left from an earlier use of this card before the entry animation starts.
    /// </summary>
    public void InitialSetup(NewCardsManager manager, Vector2 startPos, Vector2 targetPos, float timeToMove)
    {
        if (moveTweener != null)
        {
            moveTweener.Kill();
        }
        if (scaleTweener != null)
        {
            scaleTweener.Kill();
        }

        this.manager = manager;
        SetVisibility(true);
        // Starts at a tiny scale and grows to hiddenCardSize over timeToMove; clicks are ignored
        // until FinishedSetup runs on completion.
        transform.localScale = Vector3.one * 0.001f;
        transform.position = startPos;

        transform.DOMove(targetPos, timeToMove).SetEase(Ease.OutCirc);
        transform.DOScale(Vector3.one * manager.globalVars.hiddenCardSize, timeToMove).SetEase(Ease.OutCirc).OnComplete(FinishedSetup);
        cardTouchedLight.gameObject.SetActive(false);
    }

    public bool IsClickable()
    {
        return clickableFlag;
    }

    public void SetCardBack(Sprite cardBackSprite, Sprite cardBackIconSprite)
    {
        cardBack.sprite = cardBackSprite;
        cardBackIcon.sprite = cardBackIconSprite;
    }

    public void RecallCard(Vector2 targetPos, float timeToMove)
    {
        moveTweener = transform.DOMove(targetPos, timeToMove).SetEase(Ease.OutCirc);
        scaleTweener = transform.DOScale(Vector3.zero, timeToMove).SetEase(Ease.OutCirc).OnComplete(FinishedRecall);
    }

    public void OnMouseDown()
    {
        if (displayingBigFlag)
        {
            AlreadyMovedOn();
            return;
        }

        if (clickableFlag)
        {
            clickableFlag = false;
            // The flag is cleared before the tweens start, so a second click during the flip
            // cannot start another reveal.
            manager.PlayRarityAnim(transform.position, cardRarity);
            manager.manager.PlaySound(ShopSounds.BoosterCardReveal);
            // During the first quarter-turn the card grows to the midpoint of the hidden and
            // revealed sizes; e.g. sizes 1 and 2 give 1.5.
            transform.DOScale(Vector3.one * (manager.globalVars.hiddenCardSize + 
                manager.globalVars.unhiddenCardSize) / 2f, manager.globalVars.timeToRotateHiddenCard);
            // Turning to 90 degrees on Y leaves the card edge-on, so the swap from back to face in
            // the callback is not seen.
            transform.DORotate(new Vector3(0,90,0), manager.globalVars.timeToRotateHiddenCard).OnComplete(FinishCardDrawRotation);
        }
        else
        {
            // A card that is not clickable, whether still flying in or already revealed, only
            // lights the touch highlight until mouse up or exit.
            cardTouchedLight.gameObject.SetActive(true);
        }
    }

    public void OnMouseExit()
    {
        cardTouchedLight.gameObject.SetActive(false);
    }

    public void OnMouseUp()
    {
        cardTouchedLight.gameObject.SetActive(false);
    }

    public void AlreadyMovedOn()
    {
        if (!displayingBigFlag)
        {
            return;
        }

        displayingBigFlag = false;

        transform.DOScale(Vector3.one, manager.globalVars.timeToGrowHiddenCard).
            SetEase(Ease.OutElastic).SetDelay(manager.globalVars.timeToGrowHiddenCardDelay);
    }

    /// <summary>
    /// Runs while the card is edge-on: it shows the face, then turns back to zero rotation while
    /// growing to unhiddenCardSize.
    /// </summary>
    private void FinishCardDrawRotation()
    {
        SetVisibility(false);
        transform.DORotate(Vector3.zero, manager.globalVars.timeToRotateHiddenCard);
        transform.DOScale(Vector3.one * manager.globalVars.unhiddenCardSize, manager.globalVars.timeToRotateHiddenCard).SetEase(Ease.OutCirc).OnComplete(FinishRevealCard);
    }

    private void FinishRevealCard()
    {
        // The flag is set first so that AlreadyMovedOn gets past its guard, clears the flag and
        // starts the delayed elastic settle to unit scale.
        displayingBigFlag = true;
        AlreadyMovedOn();
        manager.RevealedOneCard();
    }

    private void SetVisibility(bool showBack)
    {
        cardBack.gameObject.SetActive(showBack);
        cardBackIcon.gameObject.SetActive(showBack);
        cardBackLight.gameObject.SetActive(showBack);
        cardFrame.gameObject.SetActive(!showBack);
        cardFrameOver.gameObject.SetActive(!showBack);
        costText.gameObject.SetActive(!showBack);
        cardLight.gameObject.SetActive(!showBack);
        rarityIcon.gameObject.SetActive(!showBack);
        eraIcon.gameObject.SetActive(!showBack);
        // The face light takes its color from the rarity icon.
        cardLight.color = rarityIcon.color;
        // The New label shows only on the face side, only for cards marked new, and only while
        // newCardLabelVisible is set.
        newText.SetActive(!showBack && rawCardData.isNew && newCardLabelVisible);
    }

    private void FinishedSetup()
    {
        clickableFlag = true;
    }

    private void FinishedRecall()
    {
        // Deactivates the card and restores unit scale; it stays unclickable until InitialSetup
        // runs and its entry tween completes again.
        gameObject.SetActive(false);
        transform.localScale = Vector3.one;
        clickableFlag = false;
    }
}
