/*
 * Shows one recorded BattleAction as a row of card views: the acting card goes in mainCard, its
 * targets go in targetCards, and actionImage holds the attack or effect icon between them.
 * DisplayAction picks a layout by actionType, and in most branches it reads the cards from
 * different fields of the action. Each branch switches every view on or off itself, so a reused
 * panel never keeps cards from an earlier action. CemeteryManager.DisplayCemeteryActions calls it
 * once for each panel in its cemeteryActions array.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CemeteryActionManager : MonoBehaviour {

    public CardSprites cardSprites;
    public CemeteryCard mainCard;
    /// <summary>
    /// Fixed pool of target views. When an action has more targets than this array, only the first
    /// targetCards.Length are shown, and slots left unused are hidden.
    /// </summary>
    public CemeteryCard[] targetCards;
    public SpriteRenderer actionImage;


    /// <summary>
    /// Fills the views for one action. The acting card always gets a damage of 0, so its badge
    /// stays hidden, and its light colour comes from GetCemeteryColor of its isPlayer side.
    /// </summary>
    public void DisplayAction(BattleAction battleAction) {

        switch (battleAction.actionType) {

            // A played card shows the effect sprite, and the icon is hidden unless there is at
            // least one target. All target slots are cleared first, and the two checks below then
            // fill in only the ones that are used.
            case BattleActionType.playCardFromHand:
                mainCard.SetRawCardData(battleAction.actingCard.rawCardData, cardSprites);
                mainCard.SetupCemeteryCard(0, cardSprites.GetCemeteryColor(battleAction.actingCard.isPlayer));
                mainCard.gameObject.SetActive(true);

                actionImage.gameObject.SetActive(false);
                actionImage.sprite = cardSprites.cemeteryEffectSprite;

                for(int i=0; i<targetCards.Length; i++) {
                    targetCards[i].gameObject.SetActive(false);
                }

                // multiTargetCard takes precedence: when it is set, targetCard is ignored. With 3
                // targets and 2 slots, only targets 0 and 1 appear.
                if(battleAction.multiTargetCard!=null) {
                    actionImage.gameObject.SetActive(true);
                    for(int i=0; i<targetCards.Length; i++) {
                        if(i<battleAction.multiTargetCard.Count) {
                            targetCards[i].SetRawCardData(battleAction.multiTargetCard[i].rawCardData, cardSprites);
                            targetCards[i].SetupCemeteryCard(0, cardSprites.GetCemeteryColor(battleAction.multiTargetCard[i].isPlayer));
                            targetCards[i].gameObject.SetActive(true);
                        }
                    }
                }

                // This case covers a single target, which always goes in slot 0.
                if(battleAction.multiTargetCard==null && battleAction.targetCard!=null) {
                    actionImage.gameObject.SetActive(true);
                    targetCards[0].SetRawCardData(battleAction.targetCard.rawCardData, cardSprites);
                    targetCards[0].SetupCemeteryCard(0, cardSprites.GetCemeteryColor(battleAction.targetCard.isPlayer));
                    targetCards[0].gameObject.SetActive(true);
                }

            break;
            // An attack always has exactly one target in slot 0, with no damage badge and the
            // attack icon shown. Slots from 1 upwards are hidden.
            case BattleActionType.attack:
                mainCard.SetRawCardData(battleAction.actingCard.rawCardData, cardSprites);
                mainCard.SetupCemeteryCard(0, cardSprites.GetCemeteryColor(battleAction.actingCard.isPlayer));
                mainCard.gameObject.SetActive(true);

                targetCards[0].SetRawCardData(battleAction.targetCard.rawCardData, cardSprites);
                targetCards[0].SetupCemeteryCard(0, cardSprites.GetCemeteryColor(battleAction.targetCard.isPlayer));
                targetCards[0].gameObject.SetActive(true);

                actionImage.gameObject.SetActive(true);
                actionImage.sprite = cardSprites.cemeteryAttackSprite;

                for(int i=1; i<targetCards.Length; i++) {
                    targetCards[i].gameObject.SetActive(false);
                }
            break;
            // The attacker is read from damageInfo.actingCard rather than actingCard, and the
            // target's badge shows damageInfo.damageValue. Only the icon's sprite is set here.
            case BattleActionType.doDamage:
                mainCard.SetRawCardData(battleAction.damageInfo.actingCard.rawCardData, cardSprites);
                mainCard.SetupCemeteryCard(0, cardSprites.GetCemeteryColor(battleAction.damageInfo.actingCard.isPlayer));
                mainCard.gameObject.SetActive(true);

                targetCards[0].SetRawCardData(battleAction.targetCard.rawCardData, cardSprites);
                targetCards[0].SetupCemeteryCard(battleAction.damageInfo.damageValue, cardSprites.GetCemeteryColor(battleAction.targetCard.isPlayer));
                targetCards[0].gameObject.SetActive(true);

                for(int i=1; i<targetCards.Length; i++) {
                    targetCards[i].gameObject.SetActive(false);
                }

                actionImage.sprite = cardSprites.cemeteryAttackSprite;
            break;
            // Every target gets the same damageInfo.damageValue badge. Slots at or beyond
            // multiTargetCard.Count are hidden, so 2 targets with 4 slots shows slots 0 and 1.
            case BattleActionType.doMultiDamage:
                mainCard.SetRawCardData(battleAction.damageInfo.actingCard.rawCardData, cardSprites);
                mainCard.SetupCemeteryCard(0, cardSprites.GetCemeteryColor(battleAction.damageInfo.actingCard.isPlayer));
                mainCard.gameObject.SetActive(true);

                for (int i = 0; i < targetCards.Length; i++) {
                    if (battleAction.multiTargetCard.Count > i) {
                        targetCards[i].SetRawCardData(battleAction.multiTargetCard[i].rawCardData, cardSprites);
                        targetCards[i].SetupCemeteryCard(battleAction.damageInfo.damageValue, cardSprites.GetCemeteryColor(battleAction.multiTargetCard[i].isPlayer));
                        targetCards[i].gameObject.SetActive(true);
                    }
                    else {
                        targetCards[i].gameObject.SetActive(false);
                    }
                }
                
                actionImage.sprite = cardSprites.cemeteryAttackSprite;
            break;
            // Any other action type is logged, and its main and target cards are hidden.
            default:
                Debug.Log("Unmanaged cemeteryAction type: " + battleAction.actionType.ToString());
                mainCard.gameObject.SetActive(false);
                for (int i = 0; i < targetCards.Length; i++) {
                    targetCards[i].gameObject.SetActive(false);
                }
            break;
        }
    }
}
