/*
 * Shows a deck's cards in one of two views, chosen by showDeckInfo: a scrollable list for editing,
 * or a full view that pairs deck info with rows laid out by a container. CreateItemDataList turns
 * the deck's card library into one CardListItemData per distinct card, with its copy count and
 * surcharge-adjusted cost. CardListHolder destroys and rebuilds its row GameObjects on each
 * display and forwards row clicks and drags to the manager. CardListItemScript draws a row and
 * turns a press-and-hold into a card preview through the holder's DisplayCard. DisplayDeckInfo
 * must run first, because the view switch, the name edit and the full view all read the deck it
 * stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;


  /// <summary>
  /// One row's data: a distinct card, how many times it appears in the deck, and its cost after any
  /// second-army surcharge.
  /// </summary>
  public class CardListItemData
  {
    public CardListItemData(
        RawCardScript card,
        int copies,
        bool secondArmy)
    {
      rawCard = card;
      numberOfCopies = copies;
      // Example: a card with manaCost 3 from an army other than the hero's costs 3 +
      // GameStaticData.secondArmyExtraCost here, and the list is sorted by this value.
      adjustedManaCost = secondArmy ? card.manaCost + GameStaticData.secondArmyExtraCost : card.manaCost;
    }

    public RawCardScript rawCard { get; set; }

    public int numberOfCopies { get; set; }

    public int adjustedManaCost;
  }


public class CardListHolder : MonoBehaviour, CardListHolderBase
{
    public CardsMenuManager manager;
    public CardSprites cardSprites;
    public RectTransform listTransform;
    public ScrollRect scrollerTransform;
    public GameObject cardListItemPrefab;
    public GameObject cardListItemDeckPrefab;
    public Transform cardListDeckContainer;
    public GameObject cardsSlots;
    public CardAlbumManager albumManager;
    public BasicCardScript cardToDisplay;
    public ClickToggleNavigation deckFullViewButton;
    public DeckInfoManager deckInfoMgr;
    public TextMeshPro dragCardsText;
    public InputField deckNameInputField;
    /// <summary>
    /// Set only by DisplayDeckInfo; ShowDeckItems, ClickDeckFullView and StopDeckNameEditInput
    /// dereference it.
    /// </summary>
    private CardDeck cardDeck;
    /// <summary>
    /// Row i of the scrollable list sits at local y = yOffset - ySeparation * i, e.g. row 2 at -0.4
    /// - 1.3 = -1.7.
    /// </summary>
    private float ySeparation = 0.65f;
    private float yOffset = -0.4f;
    /// <summary>
    /// Rows of the scrollable list; null until ClearList first runs. itemDeckList holds the
    /// full-view rows separately.
    /// </summary>
    private List<GameObject> itemList;
    private List<GameObject> itemDeckList;
    private bool _showDeckInfo;

    public bool showDeckInfo
    {
        get => _showDeckInfo;
        // The setter keeps the toggle button and the deck info panel in step with the flag, but it
        // does not rebuild any rows; callers do that.
        set
        {
            Debug.Log("Setting showDeckInfo to " + value);
            _showDeckInfo = value;
            deckFullViewButton.toggle = _showDeckInfo;
            deckInfoMgr.gameObject.SetActive(_showDeckInfo);
        }
    }

    private void Awake()
    {
        cardToDisplay.gameObject.SetActive(false);
        if (this.deckNameInputField != null)
            this.deckNameInputField.gameObject.SetActive(false);
        if (this.dragCardsText != null)
            this.dragCardsText.gameObject.SetActive(false);
        if (this.deckNameInputField == null)
            return;
        this.deckNameInputField.onEndEdit.AddListener(value => this.StopDeckNameEditInput(value));
    }

  private void Start()
  {
        // Going through the setter makes the scrollable list the starting view and hides the deck
        // info panel.
        this.showDeckInfo = false;
  }

    public void DisplayDeckInfo(CardDeck cardDeck, RawCardScript newCard)
  {
    // The deck is stored whichever view is active, so a later view switch rebuilds from this deck.
    this.deckNameInputField.text = cardDeck.deckName;
    this.cardDeck = cardDeck;
    if (showDeckInfo)
    {
      // The second argument is true only when the manager is not editing a deck and the player has
      // at most one deck for this hero.
      this.deckInfoMgr.DisplayDeckInfo(cardDeck, !this.manager.editingDeckFlag && this.manager.playerData.GetHeroDeckCount(cardDeck.deckHero) <= 1);
            this.ShowDeckItems();
    }
    else
      this.DisplayCardList(cardDeck, newCard);
  }

  /// <summary>
  /// Full view: hides the list-view controls, destroys the previous full-view rows and creates one
  /// deck-prefab row per distinct card under cardListDeckContainer, which places them. These rows
  /// never get a cardListHolder, so their mouse handlers return at once.
  /// </summary>
  private void ShowDeckItems()
  {
    this.albumManager.HideArrowButtons();
    this.albumManager.ShowHeroParchment = true;
    this.cardsSlots.SetActive(false);
    this.scrollerTransform.gameObject.SetActive(false);
    this.albumManager.ShowFilterOptions(false);
    this.cardListDeckContainer.gameObject.SetActive(true);
    if (this.itemDeckList != null && this.itemDeckList.Count > 0)
    {
      for (int index = 0; index < this.itemDeckList.Count; ++index)
        UnityEngine.Object.DestroyImmediate(this.itemDeckList[index]);
    }
    this.itemDeckList = new List<GameObject>();
    List<CardListItemData> cardListItemDataList = this.CreateItemDataList(this.cardDeck.cardLibrary, this.cardDeck.deckHero.cardArmy);
    for (int index = 0; index < cardListItemDataList.Count; ++index)
    {
      GameObject newListItem = UnityEngine.Object.Instantiate<GameObject>(this.cardListItemDeckPrefab);
      newListItem.SetActive(true);
      newListItem.transform.SetParent(this.cardListDeckContainer);
      newListItem.transform.localScale = Vector3.one;
      this.itemDeckList.Add(newListItem);
      CardListItemScript newListScript = newListItem.GetComponent<CardListItemScript>();
      // A card pays the surcharge only if it has an army and that army differs from the hero's;
      // CardArmy.None cards never do.
      bool secondArmy = cardListItemDataList[index].rawCard.cardArmy != CardArmy.None && cardListItemDataList[index].rawCard.cardArmy != this.cardDeck.deckHero.cardArmy;
      newListScript.SetupCard(cardListItemDataList[index].rawCard, cardListItemDataList[index].numberOfCopies, secondArmy, this.manager.cardSprites);
    }
  }

    /// <summary>
    /// Scrollable view: rows are placed by hand, so the list rect's height is set first to (count +
    /// 1) * ySeparation, e.g. 10 rows give 11 * 0.65 = 7.15.
    /// </summary>
    private void DisplayCardList(CardDeck cardDeck, RawCardScript newCard)
  {
    this.albumManager.UpdateCollectionArrowButtons();
    this.cardsSlots.SetActive(true);
    this.scrollerTransform.gameObject.SetActive(true);
    this.albumManager.ShowFilterOptions(true);
    this.cardListDeckContainer.gameObject.SetActive(false);
    Debug.Log("DisplayCardList for deck " + cardDeck.deckName + ", primary army " + cardDeck.deckHero.cardArmy);
    this.ClearList();
    List<CardListItemData> cardListItemDataList = this.CreateItemDataList(cardDeck.cardLibrary, cardDeck.deckHero.cardArmy);
    float x = this.listTransform.sizeDelta.x;
    float y = (cardListItemDataList.Count + 1) * this.ySeparation;
    this.listTransform.sizeDelta = new Vector2(x, y);
    CardListItemScript itemToHighlight = null;
    for (int index = 0; index < cardListItemDataList.Count; ++index)
    {
      GameObject newListItem = UnityEngine.Object.Instantiate<GameObject>(this.cardListItemPrefab);
      newListItem.transform.parent = this.listTransform;
      newListItem.transform.localPosition = new Vector3(0.0f, this.yOffset - this.ySeparation * index);
      CardListItemScript newListScript = newListItem.GetComponent<CardListItemScript>();
      bool secondArmy = cardListItemDataList[index].rawCard.cardArmy != CardArmy.None && cardListItemDataList[index].rawCard.cardArmy != cardDeck.deckHero.cardArmy;
      newListScript.SetupCard(cardListItemDataList[index].rawCard, cardListItemDataList[index].numberOfCopies, secondArmy, this.manager.cardSprites);
      newListScript.cardListHolder = this;
      this.itemList.Add(newListItem);
      // Matching is by reference; the row of the card just added is kept so it can be scrolled to
      // and flashed.
      if (cardListItemDataList[index].rawCard == newCard)
        itemToHighlight = newListScript;
    }
    if (newCard != null && itemToHighlight != null)
            this.StartCoroutine(this.HighlightItem(itemToHighlight));
    // The drag hint shows only for an empty deck; ClearList hid it beforehand.
    this.dragCardsText.gameObject.SetActive(cardDeck.cardLibrary.Count == 0);
  }

  /// <summary>
  /// Scrolls the list so the row is visible, waits for the tween, then flashes the row.
  /// listTransform's local y is clamped to [max(0, i-6), max(0, i-1)] * ySeparation; for i = 10
  /// that is [2.6, 5.85], so y = 1 tweens to 2.6 and y = 7 to 5.85. The lower bound never exceeds
  /// the upper, so at most one move runs.
  /// </summary>
  private IEnumerator HighlightItem(CardListItemScript itemToHighlight)
  {
    int indexOfItemToHighlight = this.itemList.IndexOf(itemToHighlight.gameObject);
    Debug.Log("highlighting item " + indexOfItemToHighlight.ToString());
    float minHeight = Mathf.Max(0, indexOfItemToHighlight - 6) * this.ySeparation;
    float maxHeight = Mathf.Max(0, indexOfItemToHighlight - 1) * this.ySeparation;
    Vector2 scrollerLocalPos = this.listTransform.transform.localPosition;
    Debug.Log("scrollerLocalPos: " + scrollerLocalPos.ToString() + ", minHeight " + minHeight.ToString() + ", maxHeight " + maxHeight.ToString());
    float timeToMove = 0.3f;
    if (scrollerLocalPos.y < minHeight)
    {
      this.listTransform.DOLocalMoveY(minHeight, timeToMove);
      yield return new WaitForSeconds(timeToMove);
    }
    if (scrollerLocalPos.y > maxHeight)
    {
      this.listTransform.DOLocalMoveY(maxHeight, timeToMove);
      yield return new WaitForSeconds(timeToMove);
    }
    itemToHighlight.HighlightItem();
    yield return 0;
  }

    public void DisplayCard(RawCardScript card, bool displayY, float yPos)
  {
    // Nothing changes when the preview is already in the requested state and already shows this
    // card; Update in each row calls this every frame while a hold lasts.
    if (displayY == this.cardToDisplay.gameObject.activeSelf && this.cardToDisplay.rawCardData == card)
      return;
        // Also returns when asked to hide a preview that is already hidden and holds this same
        // card.
        if (((displayY ? 0 : (!this.cardToDisplay.gameObject.activeSelf ? 1 : 0)) & (this.cardToDisplay.rawCardData != null ? 1 : 0) & (this.cardToDisplay.rawCardData == card ? 1 : 0)) != 0)
            return;
        this.cardToDisplay.gameObject.SetActive(displayY);
        // The menu shade is switched on and off together with the preview.
        this.manager.menuShade.SwitchShade(displayY, displayY);
        if (!displayY)
            return;
        this.cardToDisplay.SetRawCardData(card, this.cardSprites, 0);
        this.cardToDisplay.cardLight.gameObject.SetActive(true);
        // Only y follows the row, clamped to [-2, 2]; a row at y 3.1 puts the preview at 2.
        this.cardToDisplay.transform.position = new Vector2(this.cardToDisplay.transform.position.x, Mathf.Min(Mathf.Max(yPos, -2f), 2f));
  }

    public void EnableListScroll(bool enableScroll)
    {
        // Only vertical scrolling is toggled.
        this.scrollerTransform.vertical = enableScroll;
        Debug.Log("scrollerTransform asked to stop moving");
    }

    /// <summary>
    /// Acts only in full view: ClickDeckFullView then flips showDeckInfo back to false and rebuilds
    /// the scrollable list.
    /// </summary>
    public void ShowDeckEditView()
    {
        if ((!this.showDeckInfo ? 0 : 1) == 0)
            return;
        this.deckFullViewButton.toggle = false;
        this.ClickDeckFullView();
    }

  /// <summary>
  /// Flips the view. Going to full view shows the name field, clears the list rows and rebuilds
  /// deck info and full-view rows. Going back hides the field and rebuilds the list without a
  /// highlight.
  /// </summary>
  public void ClickDeckFullView()
  {
    Debug.Log("ClickDeckFullView, showDeckInfo " + this.showDeckInfo);
    this.showDeckInfo = !this.showDeckInfo;
    if (this.showDeckInfo)
    {
      this.deckNameInputField.text = this.cardDeck.deckName;
      this.deckNameInputField.gameObject.SetActive(true);
      this.ClearList();
      this.deckInfoMgr.DisplayDeckInfo(this.cardDeck, !this.manager.editingDeckFlag && this.manager.playerData.GetHeroDeckCount(this.cardDeck.deckHero) <= 1);
      this.ShowDeckItems();
    }
    else
    {
      this.deckNameInputField.gameObject.SetActive(false);
      this.DisplayCardList(this.cardDeck, null);
      this.albumManager.UpdateCollectionArrowButtons();
    }
  }

  /// <summary>
  /// DestroyImmediate removes old rows at once, so they are gone before the new ones are created in
  /// the same call. itemList always ends up a fresh empty list.
  /// </summary>
  private void ClearList()
  {
    if (this.itemList != null && this.itemList.Count > 0)
    {
      for (int index = 0; index < this.itemList.Count; ++index)
        UnityEngine.Object.DestroyImmediate(this.itemList[index]);
    }
    this.itemList = new List<GameObject>();
    this.dragCardsText.gameObject.SetActive(false);
  }

  /// <summary>
  /// Drops null entries, sorts by name, keeps one entry per card reference, counts each card's
  /// copies in the full list, then sorts by adjusted cost. OrderBy is stable, so equal costs keep
  /// their name order. Example: [Wolf, Archer, Wolf], both cost 2, gives Archer x1, Wolf x2.
  /// </summary>
  private List<CardListItemData> CreateItemDataList(
    List<RawCardScript> cardList,
    CardArmy mainArmy)
  {
    List<RawCardScript> listOfNonEmptyCards = cardList.Where(x => x != null).ToList();
    List<RawCardScript> sortedRawDataList = listOfNonEmptyCards.OrderBy(x => x.cardName).Distinct().ToList();
    List<CardListItemData> listItemList = new List<CardListItemData>();
    for (int index = 0; index < sortedRawDataList.Count; ++index)
    {
      // Counts against the unfiltered list; null entries never equal a card, so they add no
      // copies.
      int copies = cardList.Count(n => n == sortedRawDataList[index]);
      bool secondArmy = sortedRawDataList[index].cardArmy != CardArmy.None && sortedRawDataList[index].cardArmy != mainArmy;
      listItemList.Add(new CardListItemData(sortedRawDataList[index], copies, secondArmy));
    }
    return listItemList.OrderBy(x => x.adjustedManaCost).ToList();
  }

    /// <summary>
    /// Reads the field's text, not the parameter. An empty name is ignored and the deck keeps its
    /// old name. Otherwise it saves the player data and refreshes the deck list if that list is
    /// showing.
    /// </summary>
    public void StopDeckNameEditInput(string newDeckName)
    {
        if (this.deckNameInputField.text.Length <= 0)
            return;
        this.cardDeck.deckName = this.deckNameInputField.text;
        this.manager.playerData.SavePlayerData();
        if (!this.manager.deckListManager.gameObject.activeSelf)
            return;
        this.manager.deckListManager.DisplayDeckCollection();
    }

  public void ClickedListItem() => this.manager.ClickedListItem();

  public bool DraggingListItem(CardListItemScript item) => this.manager.DraggingListItem(item);

    /// <summary>
    /// While the full view and the name field are visible, the typed name is copied into the deck
    /// info panel every frame, before editing ends.
    /// </summary>
    private void Update()
    {
        if (!this.showDeckInfo || !this.deckNameInputField.gameObject.activeSelf)
            return;
        this.deckInfoMgr.deckName.text = this.deckNameInputField.text;
    }
}

  /// <summary>
  /// One list row. It starts a preview on press-and-hold, hands drags to its holder, flashes when
  /// highlighted, and turns its collider off when scrolled outside [yMinThreshold, yMaxThreshold].
  /// </summary>
  public class CardListItemScript : MonoBehaviour
  {
    public TextMeshPro cardNameText;
    public TextMeshPro manaCostText;
    public SpriteRenderer bg;
    public SpriteRenderer cardIcon;
    public SpriteRenderer manaIcon;
    public TextMeshPro multipleCopiesText;
    public SpriteRenderer multipleCopiesBg;
    public SpriteRenderer bgLight;
    public BoxCollider2D itemCollider;
    public float yMinThreshold;
    public float yMaxThreshold;
    /// <summary>
    /// World-space distance a held row may move (for instance by scrolling) before the hold stops
    /// counting as a preview request.
    /// </summary>
    private float heightThreshold = 0.5f;
    private float alphaWhileDragged = 0.8f;
    private bool clickedFlag;
    private float clickedTime;
    private bool displayingCardFlag;
    private float clickedHeight;
    private Tweener highlightAnim1;
    private Tweener highlightAnim2;

    /// <summary>
    /// Null for rows that are not wired to a holder; every mouse handler then returns at once.
    /// </summary>
    public CardListHolderBase cardListHolder { get; set; }

    public RawCardScript rawCard { get; private set; }

    public int numberOfCopies { get; private set; }

    public bool beingDraggedFlag { get; set; }

    /// <summary>
    /// Resets the highlight, drag flag and alpha along with the display data. The copy badge
    /// background is hidden only when copies is exactly 1, and cardIcon is optional.
    /// </summary>
    public void SetupCard(
        RawCardScript card,
        int copies,
        bool secondArmy,
        CardSprites cardSprites)
    {
      this.rawCard = card;
      this.numberOfCopies = copies;
      this.UpdateDisplayData(this.rawCard, this.numberOfCopies, secondArmy, cardSprites);
      this.beingDraggedFlag = false;
      this.bgLight.gameObject.SetActive(false);
      this.SetItemAlpha(1f, Color.white);
      if (this.cardIcon != null)
        this.cardIcon.sprite = card.cemeterySprite;
      if (copies == 1)
        this.multipleCopiesBg.enabled = false;
      else
        this.multipleCopiesBg.enabled = true;
    }

    /// <summary>
    /// Starts the light at alpha 0 and fades it in over 0.1s. The second tween waits 1s, fades to 1
    /// over 0.2s, and when it completes calls CancelAnims, which hides the light. The flash lasts
    /// about 1.2s.
    /// </summary>
    public void HighlightItem()
    {
      this.CancelAnims();
      Color color = this.bgLight.color;
      color.a = 0.0f;
      this.bgLight.color = color;
      this.bgLight.gameObject.SetActive(true);
      this.highlightAnim1 = this.bgLight.DOFade(1f, 0.1f).SetEase<Tweener>(Ease.OutBounce);
      this.highlightAnim2 = this.bgLight.DOFade(1f, 0.2f).OnComplete<Tweener>(new TweenCallback(this.CancelAnims)).SetDelay<Tweener>(1f);
    }

    public void BeingDeleted(Color newColor)
    {
      // Tints the background and dims the row to alphaWhileDragged (0.8).
      this.SetItemAlpha(this.alphaWhileDragged, newColor);
    }

    /// <summary>
    /// Fades the sprites out and hides the texts at once; the row is not destroyed here.
    /// </summary>
    public void ShowBeingRemoved(float timeToFade)
    {
      this.bg.DOFade(0.0f, timeToFade);
      this.manaIcon.DOFade(0.0f, timeToFade);
      this.multipleCopiesBg.DOFade(0.0f, timeToFade);
      this.bgLight.DOFade(0.0f, timeToFade);
      this.cardNameText.gameObject.SetActive(false);
      this.manaCostText.gameObject.SetActive(false);
      this.multipleCopiesText.gameObject.SetActive(false);
    }

  /// <summary>
  /// Kills both tweens, hides the light and restores its alpha to 1, so the next SetActive(true) in
  /// OnMouseDown shows it at full strength.
  /// </summary>
  private void CancelAnims()
  {
    if (this.highlightAnim1 != null)
      this.highlightAnim1.Kill();
    if (this.highlightAnim2 != null)
      this.highlightAnim2.Kill();
    this.bgLight.gameObject.SetActive(false);
    Color color = this.bgLight.color;
    color.a = 1f;
    this.bgLight.color = color;
  }

  private void UpdateDisplayData(
    RawCardScript card,
    int copies,
    bool secondArmy,
    CardSprites cardSprites)
  {
    this.cardNameText.text = card.GetLocalizedCardName();
    // Same formula as CardListItemData, so the shown cost matches the sort key.
    int adjustedManaCost = secondArmy ? card.manaCost + GameStaticData.secondArmyExtraCost : card.manaCost;
    this.manaCostText.text = adjustedManaCost.ToString();
    // The font material is swapped only when cardSprites has a mana font material, using the
    // alternate material for second-army cards.
    if (cardSprites.manaFontMaterial != null)
      this.manaCostText.fontMaterial = secondArmy ? cardSprites.manaAltFontMaterial : cardSprites.manaFontMaterial;
    if (copies > 1)
    {
      this.multipleCopiesText.text = copies.ToString();
      this.multipleCopiesText.gameObject.SetActive(true);
    }
    else
      this.multipleCopiesText.gameObject.SetActive(false);
  }

    private void OnMouseDown()
    {
        if (this.cardListHolder == null)
            return;
        this.CancelAnims();
        this.clickedFlag = true;
        // The press time and height are what Update uses to tell a hold from a scroll.
        this.clickedTime = Time.time;
        this.clickedHeight = this.transform.position.y;
        this.bgLight.gameObject.SetActive(true);
        this.cardListHolder.ClickedListItem();
    }

    private void OnMouseUp()
    {
        if (this.cardListHolder == null)
            return;
        this.clickedFlag = false;
        // A row being dragged keeps its light on.
        if (this.beingDraggedFlag)
            return;
        this.bgLight.gameObject.SetActive(false);
    }

    private void OnMouseExit()
    {
        if (this.cardListHolder == null)
            return;
        this.clickedFlag = false;
        if (this.beingDraggedFlag)
            return;
        this.bgLight.gameObject.SetActive(false);
    }

    private void OnMouseDrag()
    {
        // Asks the holder once per drag through the assignment inside the condition. If the holder
        // refuses, the flag stays false and it asks again on the next drag event. If the holder
        // accepts, the preview is hidden and later drag events return early.
        if (this.cardListHolder == null || this.beingDraggedFlag || !(this.beingDraggedFlag = this.cardListHolder.DraggingListItem(this)))
            return;
        this.clickedFlag = false;
        this.displayingCardFlag = false;
        this.cardListHolder.DisplayCard(this.rawCard, false, 0.0f);
    }

    private void SetItemAlpha(float newAlpha, Color newColor)
    {
        SupportMethods.SetSpriteAlpha(this.bg, newAlpha);
        this.bg.color = newColor;
        SupportMethods.SetSpriteAlpha(this.manaIcon, newAlpha);
        SupportMethods.SetSpriteAlpha(this.multipleCopiesBg, newAlpha);
    }

    private void Update()
    {
        // After 0.3s of holding (pressed at 5.0, checked at 5.31), the preview is cancelled if the
        // row has moved more than 0.5; otherwise it is shown or kept at the row's height.
        if (this.clickedFlag && (double) Time.time - (double) this.clickedTime > 0.30000001192092896)
        {
            if (Mathf.Abs(this.clickedHeight - this.transform.position.y) > this.heightThreshold)
                this.clickedFlag = false;
            else
            {
                this.displayingCardFlag = true;
                this.cardListHolder.DisplayCard(this.rawCard, true, this.transform.position.y);
            }
        }
        // The preview closes when the mouse button is released or clickedFlag was cleared by exit,
        // drag or movement.
        if (this.displayingCardFlag && (!Input.GetMouseButton(0) | !this.clickedFlag))
        {
            this.clickedFlag = false;
            this.displayingCardFlag = false;
            this.cardListHolder.DisplayCard(this.rawCard, false, 0.0f);
            this.bgLight.gameObject.SetActive(false);
        }
        // The collider turns off when the row is strictly outside the thresholds and back on only
        // when strictly inside; exactly on a threshold it keeps its state.
        if (this.itemCollider.enabled && (this.transform.position.y < this.yMinThreshold || this.transform.position.y > this.yMaxThreshold))
            this.itemCollider.enabled = false;
        if (this.itemCollider.enabled || this.transform.position.y <= this.yMinThreshold || this.transform.position.y >= this.yMaxThreshold)
            return;
        this.itemCollider.enabled = true;
    }
  }
