/*
 * Lays out every card of one collection in pages of album slots and saves a screenshot of each
 * page to a dated Documents folder. Start wraps each library card as an owned card with one copy,
 * sorts them by army then mana cost and shows page 0; TakeScreenshots then alternates capturing
 * and MoveToNextPage. The page count and current page index are shared by UpdateCardsToBrowse,
 * MoveToNextPage and UpdateCardsDisplayed, so the card list has to be built before paging.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System;

public class PrintManager : MonoBehaviour {

    public AlbumCard[] cardSlots;

    public CardsCollection cardCollection;
    public CardSprites cardSprites;
    public Material fontMaterial;
    int pagesPerFilteredArmy;

    List<OwnedCard> cardsToBrowse;
    int currentGroupDisplayed;

    FullOwnedCardCollection ownedCardsCollection;

    string screenshotsPath;

    // Start is called before the first frame update
    void Start () {
        var timeNow = DateTime.Now.ToString("yy-MM-dd");
        ownedCardsCollection = new FullOwnedCardCollection (ParseFullCardCollection ());
        DisplayCollection ();

        string myDocumentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        screenshotsPath = myDocumentsPath + "/" + timeNow + " Drakendor Cards";
        Directory.CreateDirectory(screenshotsPath);

        StartCoroutine(TakeScreenshots());
    }

    IEnumerator TakeScreenshots ()
    {
        int pageNum = 1;

        bool thereIsNextPage = true;

        while (thereIsNextPage)
        {
            yield return new WaitForSeconds(0.2f);
            Application.CaptureScreenshot(screenshotsPath + "/page" + pageNum + ".png");
            yield return new WaitForSeconds(0.3f);
            pageNum++;
            thereIsNextPage = MoveToNextPage();
            // After page 100 is captured pageNum becomes 101 and the coroutine stops;
            // MoveToNextPage has already run, so the next page is shown but not saved.
            if (pageNum > 100)
            {
                yield break;
            }
        }
    }
    // Move to the next page of card filtered collection
    public bool MoveToNextPage () {
        // Pages are counted from 0, so the last one is pagesPerFilteredArmy - 1; there it returns
        // false and leaves the display unchanged.
        if (currentGroupDisplayed == pagesPerFilteredArmy - 1) {
            return false;
        } else {
            currentGroupDisplayed++;
            UpdateCardsDisplayed ();
            return true;
        }
    }

    public void DisplayCollection () {
        currentGroupDisplayed = 0;
        UpdateCardsToBrowse ();
    }

    /// <summary>
    /// The list always starts with Neutral: a non-Neutral filter adds just that army, while a
    /// Neutral filter adds every other army in the library, in the order each first appears.
    /// </summary>
    List<CardArmy> GetArmyList (CardArmy armyFilter) {
        List<CardArmy> armyList = new List<CardArmy> ();
        armyList.Add (CardArmy.Neutral);

        if (armyFilter != CardArmy.Neutral) {
            armyList.Add (armyFilter);

            return armyList;
        }

        List<CardArmy> allArmies = cardCollection.cardLibrary
            .Select (x => x.cardArmy)
            .Distinct ()
            .ToList ();

        for (int i = 0; i < allArmies.Count; i++) {
            if (allArmies[i] != CardArmy.Neutral) {
                armyList.Add (allArmies[i]);
            }
        }

        Debug.Log (
            "Returning army list with " +
            armyList.Count +
            " elements: " +
            armyList[0] +
            ", " +
            armyList[1]
        );
        return armyList;
    }

    public void UpdateCardsToBrowse () {
        cardsToBrowse = GetAllCardsToBrowse (ownedCardsCollection.ownedCards);
        // The count rounds up: 45 cards in 12 slots is 3.75, giving 4 pages, the last holding 9
        // cards.
        pagesPerFilteredArmy = Mathf.CeilToInt ((float) cardsToBrowse.Count / (float) cardSlots.Length);

        UpdateCardsDisplayed ();
    }

    void UpdateCardsDisplayed () {
        for (int i = 0; i < cardSlots.Length; i++) {
            // Slot i on page p shows sorted card i + p × slots; on page 3 of that example, slots 9
            // to 11 reach index 45 and are hidden.
            int newIndex = (i + (currentGroupDisplayed * cardSlots.Length));
            if (newIndex < cardsToBrowse.Count) {
                cardSlots[i].gameObject.SetActive (true);
                cardSlots[i].SetRawCardData (cardsToBrowse[newIndex].cardScript, cardSprites, 0);
                cardSlots[i].SetCardCopies (cardsToBrowse[newIndex].numberOfCopies);
                // Cards with no copies are drawn at the not-owned transparency; every card built
                // here has one copy, so all show fully opaque.
                float alphaCopies = (cardsToBrowse[newIndex].numberOfCopies > 0) ? 1f : cardSprites.alphaNotOwned;
                cardSlots[i].SetCardTransparency (alphaCopies);
                cardSlots[i].cardOwned = cardsToBrowse[newIndex].numberOfCopies > 0;
            } else {
                cardSlots[i].gameObject.SetActive (false);
            }
        }

        UpdateCardsInDeck ();
    }

    public void UpdateCardsInDeck () {
        for (int i = 0; i < cardSlots.Length; i++) {
            cardSlots[i].SetCardInDeck (0, fontMaterial);
        }
    }

    // Informs the cards that should be browsed.
    List<OwnedCard> GetAllCardsToBrowse (List<OwnedCard> allCardsToBrowse) {
        // OrderBy then ThenBy is a stable sort, so cards with equal army and mana keep their
        // library order.
        List<OwnedCard> allCards = allCardsToBrowse.OrderBy (cardOwned => cardOwned.cardScript.cardArmy).ThenBy (cardOwned => cardOwned.cardScript.manaCost).ToList ();

        return allCards;
    }

    List<OwnedCard> ParseFullCardCollection () {
        List<OwnedCard> allCards = new List<OwnedCard> ();
        for (int i = 0; i < cardCollection.cardLibrary.Count; i++) {
            allCards.Add (new OwnedCard (cardCollection.cardLibrary[i], 1, false));
        }
        return allCards;
    }
}
