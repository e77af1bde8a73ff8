/*
 * Shows one prize in a reward slot, either as an icon from the event sprite set or, for an
 * individual card prize, as the card looked up by its catalog item.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TournamentRewardElement : MonoBehaviour
{
    [SerializeField] private Image rewardIcon = default;
    [SerializeField] private TMP_Text rewardQuantity = default;
    [SerializeField] private BasicCardScript individualCard = default;
    [SerializeField] private TMP_Text individualCardQuantity = default;

    public void SetPrize(EventPrizeData prizeData, CardSprites cardSprites)
    {
        // The general quantity label is always hidden; the card quantity text shows only for
        // quantities above 1, whatever the prize type.
        rewardQuantity.gameObject.SetActive(false);
        individualCardQuantity.text = prizeData.PrizeQuantity.ToString();
        individualCardQuantity.gameObject.SetActive(prizeData.PrizeQuantity > 1);

        if(prizeData.GetPrizeType() != EventPrizeType.IndividualCard)
        {
            // The icon is picked from the prize type, the sprite choice and the booster army
            // together.
            rewardIcon.sprite = PlayerDataManager.singletonManager.eventSprites.GetPrizeSprite(prizeData.GetPrizeType(),
                prizeData.GetPrizeSprite(), prizeData.GetBoosterArmy());
            rewardIcon.gameObject.SetActive(true);
            individualCard.gameObject.SetActive(false);
        }
        else
        {
            rewardIcon.gameObject.SetActive(false);
            individualCard.gameObject.SetActive(true);
            // The card is found by the prize's shared CatalogItem; the per-army catalog items are
            // not used here.
            individualCard.SetRawCardData(PlayerDataManager.singletonManager.cardCollection.GetCard(prizeData.CatalogItem), cardSprites, 0);
        }
    }
}
