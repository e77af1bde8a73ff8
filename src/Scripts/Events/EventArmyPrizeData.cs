/*
 * Maps one card army to a catalog item, and exposes the army as an enum name that parses back.
 */
using UnityEngine;

[System.Serializable]
public class EventArmyPrizeData
{
    [SerializeField] private CardArmy army = default;
    public string catalogItem;

    public string Army
    {
        get { return army.ToString(); }
        // Enum.Parse throws on any name that is not a CardArmy member.
        set { army = (CardArmy)System.Enum.Parse(typeof(CardArmy), value);  }
    }

    public CardArmy GetArmy()
    {
        return army;
    }
}
