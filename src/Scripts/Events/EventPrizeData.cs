/*
 * Describes one event prize: its type, sprite, quantity, booster army and catalog item, plus
 * optional catalog items per army. The enums are serialized as fields for the editor, while the
 * string properties expose them by name and parse names back, so a name that is not a member makes
 * Enum.Parse throw. GetArmyCatalogItem resolves the item for a given army and falls back to the
 * shared catalog item.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EventPrizeData
{
    [SerializeField] private EventPrizeType prizeType = default;
    [SerializeField] private EventPrizeSprite prizeSprite = default;
    [SerializeField] private int prizeQuantity = default;
    [SerializeField] private CardArmy boosterArmy = default;
    [SerializeField] private string catalogItem = default;
    [SerializeField] private List<EventArmyPrizeData> armyPrizes = default;

    public string PrizeType
    {
        get { return prizeType.ToString(); }
        set { prizeType = (EventPrizeType)System.Enum.Parse(typeof(EventPrizeType), value); }
    }
    public string PrizeSprite
    {
        get { return prizeSprite.ToString(); }
        set { prizeSprite = (EventPrizeSprite)System.Enum.Parse(typeof(EventPrizeSprite), value); }
    }
    public int PrizeQuantity
    {
        get { return prizeQuantity; }
        set { prizeQuantity = value; }
    }
    public string BoosterArmy
    {
        get { return boosterArmy.ToString(); }
        set { boosterArmy = (CardArmy)System.Enum.Parse(typeof(CardArmy), value); }
    }
    public string CatalogItem
    {
        get { return catalogItem; }
        set { catalogItem = value; }
    }
    public List<EventArmyPrizeData> ArmyPrizes
    {
        get { return armyPrizes; }
        set { armyPrizes = value; }
    }

    /// <summary>
    /// Example: if armyPrizes has an entry for army A with an empty catalogItem, asking for A
    /// returns the shared catalogItem, because an empty override counts as missing.
    /// </summary>
    public string GetArmyCatalogItem(CardArmy army)
    {
        string res = string.Empty;
        if(armyPrizes != null)
        {
            // Find returns the first matching entry, so a second entry for the same army is never
            // used.
            var prize = armyPrizes.Find(x => x.GetArmy() == army);
            if(prize != null)
            {
                res = prize.catalogItem;
            }
        }
        if(string.IsNullOrEmpty(res))
        {
            res = catalogItem;
        }
        return res;
    }

    public EventPrizeType GetPrizeType()
    {
        return prizeType;
    }

    public EventPrizeSprite GetPrizeSprite()
    {
        return prizeSprite;
    }

    public CardArmy GetBoosterArmy()
    {
        return boosterArmy;
    }
}
