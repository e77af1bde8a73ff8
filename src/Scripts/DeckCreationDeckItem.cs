/*
 * Deck list entry that reuses the card display and adds a count, shown as "x 3" for three copies.
 */
using UnityEngine;

using UnityEngine.UI;

public class DeckCreationDeckItem : DeckCreationCardItem
{
	public Text cardQuantity;
	public void Setup( RawCardScript card, int numCards  ) 
    {
        base.Setup(card);

        cardQuantity.text = string.Format("x {0}", numCards);
    }
}
