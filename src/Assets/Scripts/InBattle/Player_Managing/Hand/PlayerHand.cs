/*
 * Keeps one side's hand and mulligan as ordered lists of cards, applies hand-wide effects to them,
 * and tweens them into place. Cards come in through the Add coroutines, which enforce the hand
 * limit, parent and sort the card, apply matching effects, then re-lay out the whole hand through
 * DisplayHand. The mulligan needs this order: AddCardsToMulligan, then discard marks (set on the
 * cards or through SetMulliganCardsToDiscard), then FinishMulligan, then CompleteMulliganPhase,
 * which moves the mulligan cards into the hand. Effects in activeEffects are applied to matching
 * cards already in hand and to each card that arrives later. They are stripped again when uses run
 * out, the turn ends, or their enchanting card leaves.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using TMPro;
using I2.Loc;

public class PlayerHand : MonoBehaviour
{
    public Camera mainCamera;
    public BattleManager manager;
    public bool isPlayer;
    /// <summary>
    /// Hand-wide effects; each is applied to every hand card meeting its target criteria, including
    /// cards added after it.
    /// </summary>
    public List<HandEffect> activeEffects { get; protected set; }
    public GameObject drawnCard;
    /// <summary>
    /// List order is display order: DisplayHand gives the card at index i sorting order i and
    /// layout slot i.
    /// </summary>
    public List<CardScript> currentHand { get; private set; }
    /// <summary>
    /// Null until AddCardsToMulligan first runs, which is why HideHand checks it.
    /// </summary>
    public List<CardScript> currentMulligan { get; private set; }
    /// <summary>
    /// Once true, the remaining iterations of AddCardsToMulligan draw nothing, so the mulligan can
    /// end up shorter than asked.
    /// </summary>
    public bool stopMulliganFlag { get; set; }
    public TextMeshPro cardsInHandText;
    /// <summary>
    /// True while DisplayHand or DisplayHandMinusCard waits out the reposition tweens; read through
    /// IsDoingAnim.
    /// </summary>
    private bool animFlag;

    // Start is called before the first frame update
    void Start()
    {
        // The lists exist only after Start, so the Add and effect methods need Start to have run
        // first.
        currentHand = new List<CardScript>();
        activeEffects = new List<HandEffect>();
        stopMulliganFlag = false;
    }

    public IEnumerator AddDrawnCardToHand(CardScript card)
    {
        // The draw animation finishes before the size check, so a card over the limit is still
        // shown at the drawn position before going to the cemetery.
        Vector3 targetPos = isPlayer ? manager.globalVars.playerCardDrawnPos : manager.globalVars.enemyCardDrawnPos;
        float timeToDraw = isPlayer ? manager.globalVars.timeToDrawPlayerCard : manager.globalVars.timeToDrawEnemyCard;
        yield return StartCoroutine(card.DrawCard(targetPos, Vector3.one * manager.globalVars.cardDrawnScale, timeToDraw));

        // Compared before adding: with a limit of 10, a card arriving at 9 cards makes 10, and one
        // arriving at 10 is sent to the cemetery.
        if (currentHand.Count >= manager.scenarioVariables.maxCardsInHand)
        {
            //card exceeds max cards per hand, send to cemetery
            Debug.Log("Hand is full");
            manager.ShowTip(LocalizationManager.GetTermTranslation("Battle/Tips/HandFull"));
            yield return StartCoroutine(card.SendToCemetery());
            yield break;
        }
        else
        {
            //add card to hand
            currentHand.Add(card);
            // Called after Add, so the sorting order it sets is the new count; DisplayHand then
            // resets it to the card's index.
            SetupCardInHand(card);

            if (isPlayer && manager.matchType == MatchType.Tutorial)
            {
                // Brief pause for the player's cards in tutorial matches only.
                yield return new WaitForSeconds(0.1f);
            }

            // Re-lays out every card, since each slot depends on the total count.
            yield return StartCoroutine(DisplayHand(currentHand));
        }
    }

    /// <summary>
    /// Same as AddDrawnCardToHand minus the draw animation; the card tweens straight from where it
    /// is to its slot.
    /// </summary>
    public IEnumerator AddCardNotDrawnToHand(CardScript card)
    {
        if (currentHand.Count >= manager.scenarioVariables.maxCardsInHand)
        {
            //card exceeds max cards per hand, send to cemetery
            Debug.Log("Hand is full");
            manager.ShowTip(LocalizationManager.GetTermTranslation("Battle/Tips/HandFull"));
            yield return StartCoroutine(card.SendToCemetery());
            yield break;
        }
        else
        {
            //add card to hand
            currentHand.Add(card);
            SetupCardInHand(card);

            yield return StartCoroutine(DisplayHand(currentHand));
        }
    }

    public IEnumerator AddCardNotDrawnToHandAtIndex(CardScript card, int indexInHand)
    {
        if (currentHand.Count >= manager.scenarioVariables.maxCardsInHand)
        {
            //card exceeds max cards per hand, send to cemetery
            Debug.Log("Hand is full");
            manager.ShowTip(LocalizationManager.GetTermTranslation("Battle/Tips/HandFull"));
            yield return StartCoroutine(card.SendToCemetery());
            yield break;
        }
        else
        {
            //add card to hand at specific index
            currentHand.Insert(indexInHand, card);
            SetupCardInHand(card);

            yield return StartCoroutine(DisplayHand(currentHand));
        }
    }

    public IEnumerator AddCardsToMulligan(int numCards)
    {
        // Each call starts a fresh list, dropping any earlier mulligan.
        currentMulligan = new List<CardScript>();

        for (int i = 0; i < numCards; i++)
        {
            if (stopMulliganFlag)
            {
                continue;
            }

            CardScript newCardDrawn = manager.GetMulliganCard(isPlayer);
            // A failed draw leaves its slot empty, but later cards keep their index i, so
            // positions stay spread over numCards.
            if (newCardDrawn == null)
            {
                Debug.Log("Couldn't draw card for mulligan");
            }
            if (newCardDrawn != null)
            {

                currentMulligan.Add(newCardDrawn);

                //Setup card
                SetupCardInMulligan(newCardDrawn);

                if (isPlayer)
                {
                    newCardDrawn.ChangeLayer((int)Layers.mulligan);
                }

                Vector3 targetPos = SupportMethods.GetCardInMulliganPos(i, numCards);

                if (!isPlayer)
                {
                    // Enemy cards use the mirrored hand slot, so the order is reversed: with 3
                    // cards, i = 0 takes hand slot 2. X is then scaled by 0.6 and y is flipped and
                    // scaled by 0.4 around 0.2, as in PositionCardInHand.
                    Vector3 relativeTargetPos = SupportMethods.GetCardInHandPos(numCards - 1 - i, numCards);
                    targetPos = transform.position + new Vector3(
                        relativeTargetPos.x * 0.6f,
                        0.2f - relativeTargetPos.y * 0.4f,
                        relativeTargetPos.z);
                    newCardDrawn.SetSortingOrder(i);
                }

                float timeToDraw = isPlayer ? manager.globalVars.timeToDrawPlayerCard : manager.globalVars.timeToDrawEnemyCard;

                Vector3 targetScale = isPlayer ?
                    Vector3.one * manager.globalVars.cardMulliganScale :
                    Vector3.one * manager.globalVars.inHandCardScale;

                // Not awaited: the next card starts after half the draw time, so draws overlap.
                StartCoroutine(newCardDrawn.DrawCard(targetPos, targetScale, timeToDraw));
                yield return new WaitForSeconds(timeToDraw / 2);

                // Runs after the half-time wait, while this card's draw tween may still be moving.
                newCardDrawn.SetStateAsMulligan();
            }
        }
    }

    /// <summary>
    /// One flag per mulligan slot, true where the card's state is inMulliganDiscarded;
    /// FinishMulligan uses these indices.
    /// </summary>
    public bool[] GetMulliganCardsToDiscard()
    {
        bool[] cardsToDiscard = new bool[currentMulligan.Count];
        for (int i = 0; i < currentMulligan.Count; i++)
        {
            if (currentMulligan[i].cardState == CardStateOptions.inMulliganDiscarded)
            {
                cardsToDiscard[i] = true;
            }
            else
            {
                cardsToDiscard[i] = false;
            }
        }
        return cardsToDiscard;
    }

    /// <summary>
    /// Applies a discard choice made elsewhere. A length mismatch is logged and only the
    /// overlapping indices are read. False entries leave a card's state as it is.
    /// </summary>
    public void SetMulliganCardsToDiscard(bool[] cardsToDiscard)
    {
        if (cardsToDiscard.Length != currentMulligan.Count)
        {
            Debug.LogError("cardsToDiscard.Length " + cardsToDiscard.Length + " != currentMulligan.Count " + currentMulligan.Count + " for player " + isPlayer);
        }
        for (int i = 0; i < currentMulligan.Count; i++)
        {
            if ((cardsToDiscard.Length > i) && cardsToDiscard[i])
            {
                currentMulligan[i].SetStateAsMulligan(true);
            }
        }
    }

    public IEnumerator FinishMulligan()
    {
        // The deck is shuffled only if at least one card went back.
        bool needToReshuffleDeckFlag = false;

        // Read once up front, so the redraw loop below visits the same slots that were discarded.
        bool[] cardsToDiscard = GetMulliganCardsToDiscard();

        // Discard the chosen cards
        for (int i = 0; i < cardsToDiscard.Length; i++)
        {
            if (cardsToDiscard[i])
            {

                if (isPlayer)
                {
                    currentMulligan[i].ChangeLayer((int)Layers.minions);
                }

                // Stick the card back into the deck
                Vector3 deckPos = manager.GetDeckManager(isPlayer).transform.position;
                List<CardScript> deck = manager.GetDeck(isPlayer);
                // The parent deck is chosen by the card's own isPlayer, not this hand's.
                currentMulligan[i].transform.parent = currentMulligan[i].isPlayer ? manager.playerDeck.transform : manager.enemyDeck.transform;
                deck.Add(currentMulligan[i]);
                // Each return animation is awaited, so discarded cards go back one at a time
                // before the shuffle.
                yield return StartCoroutine(currentMulligan[i].ReturnToDeckAnim(deckPos, Vector3.one * manager.globalVars.deckCardScale, manager.globalVars.timeToDrawEnemyCard));
                currentMulligan[i].gameObject.SetActive(false);
                needToReshuffleDeckFlag = true;
            }
        }
        if (needToReshuffleDeckFlag)
        {
            // Shuffle the deck
            manager.ShuffleDeck(isPlayer);

            // Draw new cards and put in mulligan
            for (int i = 0; i < cardsToDiscard.Length; i++)
            {
                if (cardsToDiscard[i])
                {
                    CardScript newCardDrawn = manager.GetMulliganCard(isPlayer);
                    if (newCardDrawn == null)
                    {
                        Debug.LogError("Couldn't draw card for mulligan");
                    }
                    else
                    {
                        currentMulligan[i] = newCardDrawn;

                        // Setup card
                        SetupCardInMulligan(newCardDrawn);

                        if (isPlayer)
                        {
                            newCardDrawn.ChangeLayer((int)Layers.mulligan);
                        }

                        // Positions use the current mulligan size, so a refill lands in the slot
                        // its discarded card held.
                        Vector3 targetPos = SupportMethods.GetCardInMulliganPos(i, currentMulligan.Count);

                        if (!isPlayer)
                        {
                            Vector3 relativeTargetPos = SupportMethods.GetCardInHandPos(i, currentMulligan.Count);
                            targetPos = transform.position + new Vector3(
                                relativeTargetPos.x * 0.6f,
                                0.2f - relativeTargetPos.y * 0.4f,
                                relativeTargetPos.z);
                        }

                        float timeToDraw = isPlayer ? manager.globalVars.timeToDrawPlayerCard : manager.globalVars.timeToDrawEnemyCard;

                        Vector3 targetScale = isPlayer ?
                            Vector3.one * manager.globalVars.cardMulliganScale :
                            Vector3.one * manager.globalVars.inHandCardScale;
                        // Awaited at 1/1.3 of the normal draw time, so replacements arrive one
                        // after another.
                        yield return StartCoroutine(newCardDrawn.DrawCard(targetPos, targetScale, timeToDraw / 1.3f));
                        newCardDrawn.SetStateAsMulligan();
                    }
                }
            }
        }
    }

    public IEnumerator CompleteMulliganPhase()
    {
        // Walks backwards, so the order flips: a mulligan of A, B, C is appended to the hand as C,
        // B, A.
        for (int i = currentMulligan.Count - 1; i >= 0; i--)
        {
            if (isPlayer)
            {
                currentMulligan[i].ChangeLayer((int)Layers.minions);
            }
            currentHand.Add(currentMulligan[i]);
            currentMulligan[i].SetStateInHand();
        }
        // Reset to an empty list rather than null, so later reads of currentMulligan find no
        // cards.
        currentMulligan = new List<CardScript>();
        yield return StartCoroutine(DisplayHand(currentHand));
    }

    private void SetupCardInMulligan(CardScript card)
    {
        card.SetSortingLayer("Hand");
        // Uses the hand count, so all mulligan cards share one order while the hand is empty;
        // enemy cards are re-sorted by index in AddCardsToMulligan.
        card.SetSortingOrder(currentHand.Count);
        card.transform.parent = transform;
    }

    private void SetupCardInHand(CardScript card)
    {
        card.SetSortingLayer("Hand");
        card.SetSortingOrder(currentHand.Count);
        card.transform.parent = transform;
        // Effects are checked here, before the layout tween starts.
        CheckEffectsOnNewCard(card);
        // The card back and its icon show only in the opponent's hand.
        card.cardBack.gameObject.SetActive(!isPlayer);
        card.cardBackIcon.gameObject.SetActive(!isPlayer);
    }

    /// <summary>
    /// Registers the effect and applies it to cards already in hand that meet its criteria; later
    /// cards get it through CheckEffectsOnNewCard. The hand card is passed as both card arguments
    /// of the criteria check.
    /// </summary>
    public void AddHandEffect(HandEffect handEffect)
    {
        activeEffects.Add(handEffect);

        for (int i = 0; i < currentHand.Count; i++)
        {
            if (handEffect.cardEffect.enchantingCard.rawCardData.CheckIfMeetsCriteria(handEffect.cardEffect.enchantingCard, currentHand[i], currentHand[i], targetCriteria: handEffect.targetCriteria))
            {
                // AddEffect coroutines are started, not awaited, so this method returns at once.
                StartCoroutine(currentHand[i].AddEffect(handEffect.cardEffect));
            }
        }
    }

    private void CheckEffectsOnNewCard(CardScript card)
    {
        for (int i = 0; i < activeEffects.Count; i++)
        {
            if (activeEffects[i].cardEffect.enchantingCard.rawCardData.CheckIfMeetsCriteria(activeEffects[i].cardEffect.enchantingCard, card, card, targetCriteria: activeEffects[i].targetCriteria))
            {
                StartCoroutine(card.AddEffect(activeEffects[i].cardEffect));
            }
        }
    }

    /// <summary>
    /// Counts one use for each limited-use effect whose CardEffect is among the played card's
    /// effects, removing it at zero or below: with numberOfUses 2, the second such play removes it.
    /// The loop runs backwards so RemoveAt doesn't skip entries.
    /// </summary>
    public void CardPlayedWithEffects(List<CardEffect> effects)
    {
        for (int i = activeEffects.Count - 1; i >= 0; i--)
        {
            if (activeEffects[i].limitedUses && effects.Contains(activeEffects[i].cardEffect))
            {
                activeEffects[i].numberOfUses--;
                if (activeEffects[i].numberOfUses <= 0)
                {
                    RemoveHandEffectAt(i);
                }
            }
        }
    }

    // When a card stops being in the board or hand, all hand effects from that card should be removed
    public void RemoveFromGameCard(CardScript removedCard)
    {
        Debug.Log("playerHand " + isPlayer + " reacting to RemoveFromGameCard " + removedCard.cardName + ", id " + removedCard.uniqueInGameID);
        for (int i = activeEffects.Count - 1; i >= 0; i--)
        {
            Debug.Log("activeEffects " + i + ", extrinsic " + activeEffects[i].cardEffect.extrinsic + ", enchantingCard " + activeEffects[i].cardEffect.enchantingCard.cardName + ", id " + activeEffects[i].cardEffect.enchantingCard.uniqueInGameID);
            // Only extrinsic effects are tied to the enchanting card; other effects stay.
            if (activeEffects[i].cardEffect.extrinsic && activeEffects[i].cardEffect.enchantingCard == removedCard)
            {
                Debug.Log("£££ Remove hand effect due to enchanting card changing owner " + activeEffects[i].cardEffect.enchantingCard.cardName + " id: " + activeEffects[i].cardEffect.enchantingCard.uniqueInGameID);
                RemoveHandEffectAt(i);
            }
        }
    }

    /// <summary>
    /// Marks an effect for removal when any check holds: untilEndOfTurn at end of turn, or, for
    /// extrinsic effects, the enchanting card is out of play, disenchanted, or on the wrong side.
    /// Player effects need the enchanting card on this hand's side; Enemy effects need it on the
    /// other side.
    /// </summary>
    public void UpdateCardEffects(bool endOfTurn)
    {
        for (int i = activeEffects.Count - 1; i >= 0; i--)
        {
            bool removeEffect = false;
            Debug.Log("Enchanting card " + activeEffects[i].cardEffect.enchantingCard.cardName + " id: " + activeEffects[i].cardEffect.enchantingCard.uniqueInGameID + " current status: " + activeEffects[i].cardEffect.enchantingCard.cardState);
            if (endOfTurn && activeEffects[i].cardEffect.untilEndOfTurn)
            {
                removeEffect = true;
                Debug.Log("Remove hand effect due to end of turn, from " + activeEffects[i].cardEffect.enchantingCard.cardName + " id: " + activeEffects[i].cardEffect.enchantingCard.uniqueInGameID);
            }
            if (activeEffects[i].cardEffect.extrinsic && !activeEffects[i].cardEffect.enchantingCard.IsInPlay())
            {
                removeEffect = true;
                Debug.Log("Remove hand effect due to enchanting card no longer in play " + activeEffects[i].cardEffect.enchantingCard.cardName + " id: " + activeEffects[i].cardEffect.enchantingCard.uniqueInGameID);
            }
            if (activeEffects[i].cardEffect.extrinsic && activeEffects[i].cardEffect.enchantingCard.disenchanted)
            {
                removeEffect = true;
                Debug.Log("Remove hand effect due to enchanting card is now disenchanted " + activeEffects[i].cardEffect.enchantingCard.cardName + " id: " + activeEffects[i].cardEffect.enchantingCard.uniqueInGameID);
            }
            if (activeEffects[i].cardEffect.extrinsic && activeEffects[i].playersAffected == PlayersAffected.Player && activeEffects[i].cardEffect.enchantingCard.isPlayer != isPlayer)
            {
                removeEffect = true;
                Debug.Log("Remove hand effect due to enchanting card changing owner " + activeEffects[i].cardEffect.enchantingCard.cardName + " id: " + activeEffects[i].cardEffect.enchantingCard.uniqueInGameID);
            }
            if (activeEffects[i].cardEffect.extrinsic && activeEffects[i].playersAffected == PlayersAffected.Enemy && activeEffects[i].cardEffect.enchantingCard.isPlayer == isPlayer)
            {
                removeEffect = true;
                Debug.Log("Remove hand effect due to enchanting card changing owner " + activeEffects[i].cardEffect.enchantingCard.cardName + " id: " + activeEffects[i].cardEffect.enchantingCard.uniqueInGameID);
            }

            if (removeEffect)
            {
                RemoveHandEffectAt(i);
            }
        }
    }

    /// <summary>
    /// Drops every extrinsic effect whose enchanting card is cardRemoved, stripping it from the
    /// cards in hand too.
    /// </summary>
    public void RemoveEffectsFromCard(CardScript cardRemoved)
    {
        Debug.Log("RemoveEffectsFromCard for player " + isPlayer + " with active effects " + activeEffects.Count + " from card " + cardRemoved.cardName);
        for (int i = activeEffects.Count - 1; i >= 0; i--)
        {
            bool removeEffect = false;
            Debug.Log("Enchanting card " + activeEffects[i].cardEffect.enchantingCard.cardName + " id: " + activeEffects[i].cardEffect.enchantingCard.uniqueInGameID + " current status: " + activeEffects[i].cardEffect.enchantingCard.cardState);
            if (activeEffects[i].cardEffect.extrinsic && activeEffects[i].cardEffect.enchantingCard == cardRemoved)
            {
                removeEffect = true;
                Debug.Log("Remove hand effect due to enchanting card being the card told to remove");
            }

            if (removeEffect)
            {
                RemoveHandEffectAt(i);
            }
        }
    }

    /// <summary>
    /// Strips the effect from each hand card holding it, then drops it from the list; callers loop
    /// backwards so the index stays valid.
    /// </summary>
    private void RemoveHandEffectAt(int index)
    {
        for (int j = 0; j < currentHand.Count; j++)
        {
            if (currentHand[j].activeEffects.Contains(activeEffects[index].cardEffect))
            {
                StartCoroutine(currentHand[j].RemoveEffect(activeEffects[index].cardEffect));
            }
        }
        activeEffects.RemoveAt(index);
    }

    public int NumCardsInHand()
    {
        return currentHand.Count;
    }

    public bool IsDoingAnim()
    {
        return animFlag;
    }

    /// <summary>
    /// Lays out the other cards as if this one were gone, while it stays in currentHand.
    /// </summary>
    public void StartMovingHandCard(CardScript card)
    {
        StartCoroutine(DisplayHandMinusCard(currentHand, card));
    }

    /// <summary>
    /// Restores the full layout, giving the released card back its slot.
    /// </summary>
    public void HandCardReleased()
    {
        StartCoroutine(DisplayHand(currentHand));
    }

    /// <summary>
    /// Removing a card not in the hand changes nothing, but the hand is still re-laid out.
    /// </summary>
    public void RemoveCardFromHand(CardScript card)
    {
        RemoveCard(card);
        StartCoroutine(DisplayHand(currentHand));
    }

    public void ShowEnemyHandSize(bool showY)
    {
        Debug.Log("Calling ShowEnemyHandSize " + showY);
        // The count is written only when the text is switched on, not refreshed while it is
        // already showing.
        if (showY && !cardsInHandText.gameObject.activeSelf)
        {
            cardsInHandText.gameObject.SetActive(true);
            cardsInHandText.text = LocalizationManager.GetTermTranslation("Battle/HUD/CardsInHand") + ": " + NumCardsInHand();
        }
        if (!showY)
        {
            cardsInHandText.gameObject.SetActive(false);
        }
    }

    private void RemoveCard (CardScript card)
    {
        currentHand.Remove(card);
    }

    /// <summary>
    /// Cards in waitingToBePlayed keep their index and take part in the count, but aren't moved.
    /// The wait matches the tween time, so animFlag clears about when the tweens finish; then
    /// playable cards are lit.
    /// </summary>
    private IEnumerator DisplayHand(List<CardScript> cardList)
    {
        animFlag = true;
        for (int i = 0; i < cardList.Count; i++)
        {
            cardList[i].SetColliderInHand(cardList.Count);
            cardList[i].SetSortingOrder(i);
            if (cardList[i].cardState != CardStateOptions.waitingToBePlayed)
            {
                PositionCardInHand(cardList[i], i, cardList.Count, manager.globalVars.timeToPositionCard);
            }
        }
        yield return new WaitForSeconds(manager.globalVars.timeToPositionCard);
        animFlag = false;

        LightPlayableHand();
    }

    /// <summary>
    /// Highlights each card per manager.CanPlayCard, skipping cards being played or waiting to be
    /// played.
    /// </summary>
    public void LightPlayableHand()
    {
        for (int i = 0; i < currentHand.Count; i++)
        {
            if (currentHand[i].cardState != CardStateOptions.waitingToBePlayed && currentHand[i].cardState != CardStateOptions.inHandPlaying)
            {
                currentHand[i].ActivateCard(manager.CanPlayCard(currentHand[i]));
            }
        }
    }

    /// <summary>
    /// Turns the highlight off on every card, whatever its state.
    /// </summary>
    public void StopLightPlayableHand()
    {
        for (int i = 0; i < currentHand.Count; i++)
        {
            currentHand[i].ActivateCard(false);
        }
    }


    /// <summary>
    /// Rotation, scale and position are tweened with DOTween over the same duration, starting
    /// together.
    /// </summary>
    private void PositionCardInHand(CardScript card, int cardIndex, int cardsInHand, float timeToPositionCard)
    {
        if (card.cardState == CardStateOptions.inHandShowing)
        {
            // Ends the hover display first so it doesn't fight the layout tween.
            card.StopShowingCardInHand();
        }

        Vector3 cardPos = SupportMethods.GetCardInHandPos(cardIndex, cardsInHand);

        Vector3 targetPos;

        if (isPlayer)
        {
            targetPos = transform.position + cardPos;
        }
        else
        {
            // Opponent slots are squeezed and flipped: a slot offset of (1, 0.5, 0) becomes (0.6,
            // 0, 0).
            targetPos = transform.position + new Vector3(
                cardPos.x * 0.6f,
                0.2f - cardPos.y * 0.4f,
                cardPos.z);
        }

        int cardRotation = SupportMethods.GetCardInHandRotation(cardIndex, cardsInHand, isPlayer);
        card.transform.DORotate(new Vector3(0, 0, cardRotation), timeToPositionCard);

        // units scale
        Vector3 targetScale = isPlayer ?
            Vector3.one * manager.globalVars.inHandCardScale :
            Vector3.one * manager.globalVars.inHandCardScale * manager.globalVars.enemyUnitsScaleRatio;
        card.transform.DOScale(targetScale, timeToPositionCard);

        card.transform.DOMove(targetPos, timeToPositionCard);
    }

    private IEnumerator DisplayHandMinusCard(List<CardScript> cardList, CardScript cardToExclude)
    {
        animFlag = true;
        int cardsShown = 0;

        for (int i = 0; i < cardList.Count; i++)
        {
            if (cardList[i] != cardToExclude && cardList[i].cardState != CardStateOptions.waitingToBePlayed)
            {
                // Slots are packed by cardsShown out of Count − 1: dragging index 1 of 5 puts the
                // other four in slots 0 to 3. Waiting cards are skipped but still count in that
                // total.
                PositionCardInHand(cardList[i], cardsShown, cardList.Count - 1, manager.globalVars.timeToPositionCard);
                cardsShown++;
            }
        }
        yield return new WaitForSeconds(manager.globalVars.timeToPositionCard);
        animFlag = false;
    }

    public int GetIndexOfCard (CardScript card)
    {
        // Returns −1 when the card isn't in the hand.
        return currentHand.IndexOf(card);
    }

    public CardScript GetCardInPos (int indexInHand)
    {
        // Past the end, it logs an error and returns null instead of throwing.
        if (indexInHand < currentHand.Count)
        {
            return currentHand[indexInHand];
        }
        else
        {
            Debug.LogError("Trying to GetCardInPos " + indexInHand + $" for player {isPlayer} but there are cards in hand " + currentHand.Count);
            return null;
        }
    }

    /// <summary>
    /// Only deactivates the cards; both lists keep their contents.
    /// </summary>
    public void HideHand()
    {
        for (int i = 0; i < currentHand.Count; i++)
        {
            currentHand[i].gameObject.SetActive(false);
        }
        if (currentMulligan != null)
        {
            for (int i = 0; i < currentMulligan.Count; i++)
            {
                currentMulligan[i].gameObject.SetActive(false);
            }
        }
    }
}
