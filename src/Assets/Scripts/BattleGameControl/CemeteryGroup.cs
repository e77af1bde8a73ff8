/*
 * Draws one CemeteryAction as a main card, up to two target cards and an action icon.
 * CemeteryManager uses three of these (central, upper and lower) to show a pressed slider's action
 * together with its neighbours. The card art and colours come from the BattleManager reached
 * through manager.manager.cardSprites.
 */
using UnityEngine;

public class CemeteryGroup : MonoBehaviour {
    public CemeteryManager manager;
    public CemeteryCard mainCard;
    public CemeteryCard targetCard1;
    public CemeteryCard targetCard2;
    public SpriteRenderer actionImage;

    public void DisplayAction(CemeteryAction cemeteryAction) {
        // The main card is always filled, but it is never switched active here; the caller
        // activates the whole group.
        mainCard.SetRawCardData(cemeteryAction.actingCard, manager.manager.cardSprites);
        mainCard.SetupCemeteryCard(cemeteryAction.actingCardDamage, manager.manager.cardSprites.GetCemeteryColor(cemeteryAction.actingCardIsPlayer));

        // The icon shows only when there is a first target, so an action with no targets shows
        // only the acting card.
        if (cemeteryAction.targetCard1 != null) {
            targetCard1.SetRawCardData(cemeteryAction.targetCard1, manager.manager.cardSprites);
            targetCard1.SetupCemeteryCard(cemeteryAction.targetCard1CardDamage, manager.manager.cardSprites.GetCemeteryColor(cemeteryAction.targetCard1IsPlayer));
            targetCard1.gameObject.SetActive(true);

            SetActionImage(cemeteryAction.actionType);
            actionImage.gameObject.SetActive(true);
        }
        else {
            targetCard1.gameObject.SetActive(false);
            actionImage.gameObject.SetActive(false);
        }

        // The second target needs the first one too. A targetCard2 without a targetCard1 stays
        // hidden.
        if (cemeteryAction.targetCard1 != null && cemeteryAction.targetCard2 != null) {
            targetCard2.SetRawCardData(cemeteryAction.targetCard2, manager.manager.cardSprites);
            targetCard2.SetupCemeteryCard(cemeteryAction.targetCard2CardDamage, manager.manager.cardSprites.GetCemeteryColor(cemeteryAction.targetCard2IsPlayer));
            targetCard2.gameObject.SetActive(true);
        }
        else {
            targetCard2.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only attack gets the attack icon; playCard and every other type fall back to the effect
    /// icon.
    /// </summary>
    void SetActionImage(CemeteryActionType actionType) {
        switch (actionType) {
            case CemeteryActionType.attack:
                actionImage.sprite = manager.manager.cardSprites.cemeteryAttackSprite;
                break;
            default:
                actionImage.sprite = manager.manager.cardSprites.cemeteryEffectSprite;
                break;
        }
    }

}
