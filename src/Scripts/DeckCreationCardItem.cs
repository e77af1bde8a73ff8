/*
 * Fills one card list entry's name, portrait and stat labels from a RawCardScript; mana, attack
 * and maxHealth are shown through ToString.
 */
using UnityEngine;


using UnityEngine.UI;

public class DeckCreationCardItem : MonoBehaviour
{
    public Text cardName;
    public Image cardPortrait;
    public Text cardMana;
    public Text cardAttack;
    public Text cardLife;
    
    public virtual void Setup( RawCardScript card )
    {
        cardName.text = card.cardName;
        cardPortrait.sprite = card.cardSprite;

        cardMana.text = card.manaCost.ToString();
        cardAttack.text = card.attack.ToString();
        cardLife.text = card.maxHealth.ToString();
    }
}
