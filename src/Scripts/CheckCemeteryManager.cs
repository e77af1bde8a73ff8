/*
 * Shows every card in the library one page at a time and saves a screenshot of each page to a
 * dated folder on the desktop. Start wraps each library card in an OwnedCard with one copy, sorts
 * the list by army and then mana cost, and fills the card slots with the first page. The
 * TakeScreenshots coroutine then copies each slot's cemetery sprite into the matching renderer,
 * captures the page, and calls MoveToNextPage until the last page. The page index, page count and
 * sorted list are fields shared by these methods, so DisplayCollection must run before paging
 * starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.IO;

public class CheckCemeteryManager : MonoBehaviour {
    public AlbumCard[] cardSlots;
    /// <summary>
    /// Indexed in parallel with cardSlots, so it must not be longer than cardSlots.
    /// </summary>
    public SpriteRenderer[] cardCemeteryImages;

    public CardsCollection cardCollection;

    public CardSprites cardSprites;
    public Material fontMaterial;

    private int pagesPerFilteredArmy;
    private List<OwnedCard> cardsToBrowse;
    /// <summary>
    /// Zero-based page index; the first slot on a page shows card number currentGroupDisplayed *
    /// cardSlots.Length.
    /// </summary>
    private int currentGroupDisplayed;
    private FullOwnedCardCollection ownedCardsCollection;
    
    private string screenshotsPath;

    // Use this for initialization
    void Start () {
        string nowDatetimeStr = System.DateTime.Now.ToString("yy-MM-dd");
        ownedCardsCollection = new FullOwnedCardCollection(ParseFullCardCollection());

        DisplayCollection();

        string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        screenshotsPath = desktopPath + "/" + nowDatetimeStr + " Drakendor Cards";
        // CreateDirectory does nothing if the folder already exists, so a second run on the same
        // day writes into the same folder.
        Directory.CreateDirectory(screenshotsPath);

        StartCoroutine(TakeScreenshots());
    }

    IEnumerator TakeScreenshots()
    {
        bool thereIsNextPage = true;
        int pageNum = 1;
        while(thereIsNextPage)
        {
            for (int i = 0; i < cardCemeteryImages.Length; i++)
            {
                cardCemeteryImages[i].sprite = cardSlots[i].rawCardData.cemeterySprite;
            }

            // The short waits let the updated sprites render before capture and let the capture
            // finish before the slots change.
            yield return new WaitForSeconds(0.2f);
            UnityEngine.Application.CaptureScreenshot(screenshotsPath + "/page" + pageNum + ".png");

            yield return new WaitForSeconds(0.3f);

            pageNum++;
            thereIsNextPage = MoveToNextPage();

            // The cap stops the loop after at most 100 screenshots even if MoveToNextPage keeps
            // returning true.
            if(pageNum > 100)
                break;
        }
    }

    public bool MoveToNextPage()
    {
        // Returns false once the last page is shown; with 3 pages that is when the index is 2.
        if(currentGroupDisplayed == pagesPerFilteredArmy - 1)
            return false;

        currentGroupDisplayed++;
        UpdateCardsDisplayed();

        return true;
    }

    public void DisplayCollection()
    {
        currentGroupDisplayed = 0;
        UpdateCardsToBrowse();
    }

    /// <summary>
    /// The result always starts with Neutral, followed either by the filter army alone or by every
    /// other distinct army in library order.
    /// </summary>
    private List<CardArmy> GetArmyList(CardArmy armyFilter)
    {
        List<CardArmy> armyList = new List<CardArmy>();
        // Add all army cards too
        armyList.Add(CardArmy.Neutral);

        // If no filter was applied
        if(armyFilter == CardArmy.Neutral)
        {
            // Get all armies available
            List<CardArmy> uniqueArmyList = cardCollection.cardLibrary.Select(x => x.cardArmy).Distinct().ToList();

            for (int i = 0; i < uniqueArmyList.Count; i++)
            {
                // Add them to output but not if it was a Neutral army
                if (uniqueArmyList[i] != CardArmy.Neutral)
                {
                    armyList.Add(uniqueArmyList[i]);
                }
            }
        }
        else
        {
            // Filter applied, just added to list
            armyList.Add(armyFilter);
            return armyList;
        }

        Debug.Log("Returning army list with " + armyList.Count + " elements: " + armyList[0] + ", " + armyList[1]);
        return armyList;
    }

    public void UpdateCardsToBrowse()
    {
        // Get list of cards from user Collection (with filters)
        cardsToBrowse = GetAllCardsToBrowse(ownedCardsCollection.ownedCards);
        // Calculate total number of pages for filters
        pagesPerFilteredArmy = Mathf.CeilToInt((float)(cardsToBrowse.Count) / cardSlots.Length);

        UpdateCardsDisplayed();
    }

    // Set to display cards from cardsToBrowse variable
    private void UpdateCardsDisplayed()
    {
        for (int i = 0; i < cardSlots.Length; i++)
        {
            // With 12 slots on page 2, slot 0 maps to card 24; in the 25-card example slots 1 to
            // 11 are hidden.
            int currentCardIndex = i + currentGroupDisplayed * cardSlots.Length;

            if (currentCardIndex < cardsToBrowse.Count)
            {
                cardSlots[i].gameObject.SetActive(true);
                cardSlots[i].SetRawCardData(cardsToBrowse[currentCardIndex].cardScript, cardSprites, 0);
                cardSlots[i].SetCardCopies(cardsToBrowse[currentCardIndex].numberOfCopies);

                // Cards with no copies are drawn at the alphaNotOwned transparency; here every
                // card has one copy, so all are opaque.
                float alphaChange = (cardsToBrowse[currentCardIndex].numberOfCopies > 0) ? 1 : cardSprites.alphaNotOwned;
                cardSlots[i].SetCardTransparency(alphaChange);
                cardSlots[i].cardOwned = cardsToBrowse[currentCardIndex].numberOfCopies > 0;
            }
            else
            {
                cardSlots[i].gameObject.SetActive(false);
            }
        }

        UpdateCardsInDeck();
    }

    public void UpdateCardsInDeck()
    {
        for (int i = 0; i < cardSlots.Length; i++)
        {
            // Clears the in-deck count on every slot, including hidden ones.
            cardSlots[i].SetCardInDeck(0, fontMaterial);
        }
    }

    private List<OwnedCard> GetAllCardsToBrowse(List<OwnedCard> allCardsToBrowse)
    {
        // Order results by army and mana cost
        List<OwnedCard> filteredCards =
            allCardsToBrowse.OrderBy(cardOwned => cardOwned.cardScript.cardArmy)
                .ThenBy(cardOwned => cardOwned.cardScript.manaCost).ToList();

        return filteredCards;
    }

    private List<OwnedCard> ParseFullCardCollection()
    {
        List<OwnedCard> fullCollection = new List<OwnedCard>();

        // Iterate through the whole card library. For each card found add to response
        for(int i = 0; i < cardCollection.cardLibrary.Count; i++)
        {
            // Each card gets exactly one copy, so every card counts as owned.
            fullCollection.Add(new OwnedCard(cardCollection.cardLibrary[i], 1, false));
        }

        return fullCollection;
    }
}
