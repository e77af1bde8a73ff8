/*
 * Shows a closed deck either as a scrollable list of card rows or as a deck-info panel, switching
 * between the two through showDeckInfo. DisplayDeckInfo rebuilds the list from the deck's library:
 * nulls are dropped, duplicates are merged into one row with a copy count, rows are flagged when
 * their army differs from the hero's, and rows are ordered by mana cost. DisplayCard shows or
 * hides one enlarged card beside the list and switches the manager's menu shade with it.
 * ClearListHolder returns to list mode and destroys the rows.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ClosedDeckListHolder : MonoBehaviour, CardListHolderBase
{
    public ClosedDeckManager manager;
    public RectTransform listTransform;
    public UnityEngine.UI.ScrollRect scrollerTransform;
    public GameObject cardListItemPrefab;

    public BasicCardScript cardToDisplay;
    public DeckInfoManager deckInfoMgr;
    public ClickToggleNavigation deckFullViewButton;
    private List<GameObject> itemList;
    /// <summary>
    /// Vertical distance between rows in the list's local units; it also sizes the list content.
    /// </summary>
    private float ySeparation = 0.65f;
    /// <summary>
    /// Local y of the first row.
    /// </summary>
    private float yOffset = -0.4f;
    /// <summary>
    /// True while the info panel replaces the card list; it starts false, so the list shows first.
    /// </summary>
    private bool showDeckInfo;

    public CardSprites cardSprites
    {
        get {return manager.cardSprites;}
    }

    /// <summary>
    /// The enlarged card starts hidden, and the initial mode is applied so that only one of the
    /// list and the info panel is active.
    /// </summary>
    private void Start()
    {
        cardToDisplay.gameObject.SetActive(false);

        UpdateModeDisplay();
    }

#region Card List
    public void DisplayDeckInfo(CardDeck cardDeck)
    {
        DisplayCardList(cardDeck);
        deckInfoMgr.DisplayDeckInfo(cardDeck, true);

        UpdateModeDisplay();
    }

    public void ClickDeckInfo()
    {
        Debug.Log("ClickDeckFullView, showDeckInfo " + showDeckInfo);
        showDeckInfo = !showDeckInfo;
        UpdateModeDisplay();
    }

    /// <summary>
    /// Keeps the list scroller and the info panel mutually exclusive and mirrors the current mode
    /// on the toggle button.
    /// </summary>
    private void UpdateModeDisplay()
    {
        scrollerTransform.gameObject.SetActive(!showDeckInfo);
        deckFullViewButton.toggle = showDeckInfo;
        deckInfoMgr.gameObject.SetActive(showDeckInfo);
    }

    private void DisplayCardList(CardDeck cardDeck)
    {
        Debug.Log("DisplayCardList for deck " + cardDeck.deckName + ", primary army " + cardDeck.deckHero.cardArmy);
        // Old rows are destroyed first; this also creates itemList on first use, before any rows
        // are added to it.
        ClearList();

        var cardList = CreateItemDataList(cardDeck.cardLibrary, cardDeck.deckHero.cardArmy);

        float xSize = listTransform.sizeDelta.x;
        // The height leaves room for one extra row: 10 distinct cards give (10 + 1) * 0.65 = 7.15.
        float ySize = (cardList.Count + 1) * this.ySeparation;
        listTransform.sizeDelta = new Vector2(xSize, ySize);
        for(int i = 0; i < cardList.Count ; i++)
        {
            GameObject newListItem = Instantiate(cardListItemPrefab);
            newListItem.transform.parent = listTransform;
            // Rows step down from yOffset: row 0 sits at -0.4, and row 2 sits at -0.4 - 2 * 0.65 =
            // -1.7.
            newListItem.transform.localPosition = new Vector3(0, this.yOffset - this.ySeparation * i, 0);

            CardListItemScript newlistScript = newListItem.GetComponent<CardListItemScript>();

            var multipleCopies = false;
            newlistScript.SetupCard(cardList[i].rawCard, cardList[i].numberOfCopies, multipleCopies, manager.cardSprites);
            newlistScript.cardListHolder = this;

            this.itemList.Add(newListItem);
        }
    }

    /// <summary>
    /// displayY says whether the enlarged card should be visible, and yPos is the world y to show
    /// it at. A request that matches the current visibility for the same card returns without doing
    /// anything.
    /// </summary>
    public void DisplayCard(RawCardScript card, bool displayY, float yPos)
    {
        if (displayY == cardToDisplay.gameObject.activeSelf && cardToDisplay.rawCardData == card)
        {
            return;
        }
        if (!displayY && !cardToDisplay.gameObject.activeSelf && cardToDisplay.rawCardData != null && cardToDisplay.rawCardData == card)
        {
            return;
        }

        if(displayY)
        {
            cardToDisplay.SetRawCardData(card, cardSprites);
            cardToDisplay.cardLight.gameObject.SetActive(true);

            float xOff = cardToDisplay.transform.position.x;
            // Clamps the y into [-2, 2]: a request at 3.5 is placed at 2, and one at -5 is placed
            // at -2.
            yPos = Mathf.Max(yPos, -2);
            yPos = Mathf.Min(yPos, 2);
            cardToDisplay.transform.position = new Vector2(xOff, yPos);
        }
        
        cardToDisplay.gameObject.SetActive(displayY);

        // The menu shade follows the card, on while it is shown and off when it is hidden.
        manager.menuShade.SwitchShade(displayY, displayY);
    }

    public void EnableListScroll(bool enableScroll)
    {
        scrollerTransform.vertical = enableScroll;
    }

    public void ClearListHolder()
    {
        // Leaves info mode first, so the next deck opens on the list view.
        if (showDeckInfo)
        {
            showDeckInfo = false;
            UpdateModeDisplay();
        }
        ClearList();
    }

    private void ClearList()
    {
        if(this.itemList != null && this.itemList.Count > 0)
        {
            for(int i = 0; i < this.itemList.Count; i++)
            {
                // DestroyImmediate removes the rows at once instead of at the end of the frame,
                // before the list is replaced.
                DestroyImmediate(this.itemList[i]);
            }
        }

        this.itemList = new List<GameObject>();
    }

    /// <summary>
    /// Builds one entry per distinct card. Names are sorted before Distinct, and the final OrderBy
    /// on adjustedManaCost is stable, so cards of equal cost stay in name order. Copies are counted
    /// over the full list, so a card that appears 3 times gives one entry with 3 copies.
    /// </summary>
    private List<CardListItemData> CreateItemDataList(List<RawCardScript> cardList, CardArmy mainArmy)
    {
        var listOfNonEmptyCards = cardList.Where(x => x != null).ToList();

        //get all distinct raw cards
        List<RawCardScript> sortedRawDataList = new List<RawCardScript>();
        sortedRawDataList = listOfNonEmptyCards.OrderBy(x => x.cardName).Distinct().ToList();

        List<CardListItemData> listItemList = new List<CardListItemData>();
        for(int i = 0; i < sortedRawDataList.Count; i++)
        {
            int copies = cardList.Count(n => n == sortedRawDataList[i]);

            //check if the card belongs in the main army group
            bool isSecondaryArmy = false;
            // Cards whose army is None always count as main army; any other army that differs from
            // the hero's is flagged as secondary.
            if(sortedRawDataList[i].cardArmy != CardArmy.None && sortedRawDataList[i].cardArmy != mainArmy)
                isSecondaryArmy = true;

            listItemList.Add(new CardListItemData(sortedRawDataList[i], copies, isSecondaryArmy));
        }

        //Order by Cost
        listItemList = listItemList.OrderBy(x => x.adjustedManaCost).ToList();

        return listItemList;
    }
#endregion

#region Interface Implementation
    /// <summary>
    /// These CardListHolderBase members do nothing here: clicking a row has no effect, and dragging
    /// is refused by returning false.
    /// </summary>
    public void ClickedListItem()
    {

    }

    public bool DraggingListItem(CardListItemScript item)
    {
        return false;
    }
#endregion
}
