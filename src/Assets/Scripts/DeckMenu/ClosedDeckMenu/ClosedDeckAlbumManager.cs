/*
 * Tracks which page of an album of card slots is shown for a closed deck. DisplayDeck resets the
 * page index to the first group and refreshes the browse set, while the next and previous clicks
 * shift that index by one and redraw. GetCardCopiesInDeck counts how many library entries of a
 * deck are the given card, returning 0 with a warning when any input is null.
 */
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class ClosedDeckAlbumManager : MonoBehaviour
{
    public ClosedDeckManager manager;
    public AlbumCard[] cardSlots;
    public GameObject nextButton, previousButton;
    public TMPro.TextMeshPro pageNumber;
    public Material inDeckFontMatNormal, inDeckFontMatMax;

    /// <summary>
    /// Zero-based index of the card group (page) currently shown; changed only by DisplayDeck and
    /// the two page buttons.
    /// </summary>
    private int currentGroupDisplayed;


    public void DisplayDeck(CardDeck deck, CardSprites spritesList)
    {
        Debug.Log("$$ DisplayDeck");
        currentGroupDisplayed = 0;
        UpdateCardsToBrowse();
    }

    public void ClickNextPage()
    {
        currentGroupDisplayed++;
        UpdateCardsDisplayed();
    }

    public void ClickPreviousPage()
    {
        currentGroupDisplayed--;
        UpdateCardsDisplayed();
    }

    private void UpdateCardsToBrowse()
    {
        
    }

    private void UpdateCardsDisplayed()
    {

    }

#region Util Functions
    /// <summary>
    /// Counts by equality against each library entry, so a deck holding the same card three times
    /// yields 3; null entries never match the non-null card being counted.
    /// </summary>
    private int GetCardCopiesInDeck(RawCardScript rawCard, CardDeck cardDeck)
    {
        if (rawCard == null)
        {
            Debug.LogWarning("GetCardCopiesInDeck with rawCard == null");
            return 0;
        }
        if (cardDeck == null)
        {
            Debug.LogWarning("GetCardCopiesInDeck with cardDeck == null");
            return 0;
        }
        if (cardDeck.cardLibrary == null)
        {
            Debug.LogWarning("GetCardCopiesInDeck with cardDeck.cardLibrary == null");
            return 0;
        }
        int i = cardDeck.cardLibrary.Where(card => (card == rawCard)).Count();
        return i;
    }
#endregion
}
