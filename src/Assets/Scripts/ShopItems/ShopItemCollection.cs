/*
 * Asset grouping shop items under an ID, with one-time and repeatable flags, priority, remaining
 * minutes and an army-filter flag.
 */
using UnityEngine;

public class ShopItemCollection : ScriptableObject {
    public string      collectionId;
    public ShopItem[]  itemCollection;

    public bool        oneTime;
    public bool        repeatableOffer;

    public int         priority;

    public int         minutesLeft = -1;

    public bool        filterByInitialArmy;

    public int GetNumOfItems() {
        return itemCollection.Length;
    }
}
