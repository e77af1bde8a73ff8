// CardsMenuManager: the cards menu scene (deck list, card album, deck editing by dragging cards in and out of the deck list).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs the cards scene in two modes: a deck list view, and an edit mode where editingDeckFlag is
/// true and editedDeck holds the deck being changed. Cards are added by dragging album cards onto
/// the deck list and removed by dragging list items off it. Update finishes each drag when the
/// mouse button is released.
/// </summary>
public class CardsMenuManager : MonoBehaviour
{
    public CardSprites cardSprites;
    public MenuSprites menuSprites;
    public Shade menuShade;
    public Shade masterShade;
    public DeckListManager deckListManager;
    public CardAlbumManager albumManager;
    public CardListHolder cardListHolder;
    public ArmyListManager armyListManager;
    public BasicCardScript bigCardDisplay;
    public FadingAudioSource bgAudio;
    /// <summary>
    /// Sets the world-space x from which a drop counts as over the deck list. With the default of
    /// 3, an album card dropped at x = 3.5 is added to the deck, and a list item dropped at x = 2.9
    /// is removed from it.
    /// </summary>
    public float deckListMinX = 3f;

    public PlayerDataManager playerData { get; private set; }
    public bool editingDeckFlag { get; set; }
    public bool popupOpenFlag { get; set; }
    public CardDeck editedDeck { get; private set; }

    /// <summary>
    /// Only one of draggedAlbumCard and draggedListItem is set at a time. Both are null when no
    /// drag is in progress, and Update then does nothing.
    /// </summary>
    private AlbumCard draggedAlbumCard;
    private Vector3 draggedAlbumCardStartPos;
    private CardListItemScript draggedListItem;

    /// <summary>
    /// Without a PlayerDataManager the scene can't work, so it loads the Intro scene and returns
    /// before any UI is set up. Otherwise, when no deck is selected, the first custom deck becomes
    /// the current one.
    /// </summary>
    private void Start()
    {
        GameObject playerDataObject = GameObject.Find("PlayerDataManager");
        if (playerDataObject == null)
        {
            Debug.LogWarning("Can't find PlayerDataManager from CardsMenuManager. Loading Intro scene");
            SceneManager.LoadScene("Intro");
            return;
        }
        playerData = playerDataObject.GetComponent<PlayerDataManager>();
        GameMenuManager.currentScene = CurrentScene.DeckMenu;

        masterShade.SwitchBlack();
        masterShade.SwitchShade(false, true, 1f);
        bigCardDisplay.gameObject.SetActive(false);
        if (GameStaticData.musicOn)
        {
            bgAudio.Play(1f);
        }

        if (playerData.currentPlayerDeck == null && playerData.customDecks.Count > 0)
        {
            playerData.currentPlayerDeck = playerData.customDecks[0];
        }
        ShowDeckList();
    }

    /// <summary>
    /// Leaves edit mode and shows the album for the current hero's army, or for Neutral when there
    /// is no hero. The deck widgets are hidden when there is no current deck.
    /// </summary>
    public void ShowDeckList()
    {
        editingDeckFlag = false;
        editedDeck = null;
        CardDeck currentDeck = playerData.currentPlayerDeck;
        deckListManager.gameObject.SetActive(currentDeck != null);
        cardListHolder.gameObject.SetActive(currentDeck != null);
        CardArmy army = playerData.currentHero != null ? playerData.currentHero.cardScript.cardArmy : CardArmy.Neutral;
        albumManager.DisplayCollection(army, cardSprites);
        if (currentDeck != null)
        {
            deckListManager.DisplayDeckCollection();
            cardListHolder.DisplayDeckInfo(currentDeck, null);
        }
        albumManager.UpdateCardsInDeck(false, currentDeck);
        armyListManager.DisplayArmyList(albumManager.availableArmies);
    }

    /// <summary>
    /// A null deck is ignored. Otherwise the album's in-deck marks follow editingDeckFlag, so they
    /// match the mode the view is in.
    /// </summary>
    public void UpdateSelectedDeck(CardDeck deck)
    {
        if (deck == null)
        {
            return;
        }
        cardListHolder.gameObject.SetActive(true);
        cardListHolder.DisplayDeckInfo(deck, null);
        albumManager.UpdateCardsInDeck(editingDeckFlag, deck);
    }

    /// <summary>
    /// Refuses a null hero or a slot at or beyond maxDecks. The new deck takes the hero's localized
    /// name, starts with no cards, is added to customDecks and opens straight into edit mode.
    /// </summary>
    public void CreateNewDeck(RawCardScript hero, int deckSlot)
    {
        if (hero == null || deckSlot >= deckListManager.maxDecks)
        {
            return;
        }
        CardDeck newDeck = new CardDeck(hero.GetLocalizedCardName(), hero, new List<RawCardScript>(), deckSlot);
        newDeck.lastEditTime = DateTime.Now;
        playerData.customDecks.Add(newDeck);
        EditDeck(newDeck);
    }

    public void ClickEditDeck()
    {
        EditDeck(playerData.currentPlayerDeck);
    }

    /// <summary>
    /// Does nothing while the big card popup is open. The album shows only the hero's army and
    /// Neutral cards, so only those can be dragged into the deck.
    /// </summary>
    public void EditDeck(CardDeck deck)
    {
        if (deck == null || popupOpenFlag)
        {
            return;
        }
        editingDeckFlag = true;
        editedDeck = deck;
        deckListManager.gameObject.SetActive(false);
        cardListHolder.gameObject.SetActive(true);
        cardListHolder.ShowDeckEditView();
        cardListHolder.DisplayDeckInfo(deck, null);
        albumManager.DisplayDeckAlbum(deck.deckHero.cardArmy, CardArmy.Neutral, cardSprites);
        albumManager.UpdateCardsInDeck(true, deck);
        armyListManager.DisplayArmyList(albumManager.availableArmies);
    }

    /// <summary>
    /// Stamps the edit time, marks the deck unsynced and saves it locally before any upload, so the
    /// change is kept even if the upload fails. The upload only runs when logged in, and its
    /// callback only logs. The edited deck becomes the current one only if there was none or it has
    /// the same hero as the current one.
    /// </summary>
    public void ClickDoneEditing()
    {
        if (editedDeck != null)
        {
            CardDeck deck = editedDeck;
            deck.lastEditTime = DateTime.Now;
            deck.syncedToServer = false;
            playerData.deckEditedFlag = true;
            playerData.SavePlayerData();
            if (playerData.IsLoggedIn)
            {
                playerData.UploadUnsyncedDeck(deck, (success, error) =>
                {
                    Debug.Log("Uploaded edited deck " + deck.deckName + ": " + success);
                });
            }
            if (playerData.currentPlayerDeck == null || playerData.currentPlayerDeck.deckHero == deck.deckHero)
            {
                playerData.currentPlayerDeck = deck;
            }
        }
        ShowDeckList();
    }

    // The deck view's delete button (DeckInfoManager.deleteDeckButton) sends this.
    public void ClickDeleteDeck()
    {
        // In edit mode this deletes the edited deck; otherwise it deletes the current deck.
        CardDeck deck = editedDeck ?? playerData.currentPlayerDeck;
        playerData.DeleteDeck(deck, success =>
        {
            // After the deletion, the current deck becomes another custom deck with the same hero,
            // or null when Find matches none.
            playerData.currentPlayerDeck = playerData.customDecks.Find(x => x.deckHero == deck.deckHero);
            playerData.SavePlayerData();
            ShowDeckList();
        });
    }

    /// <summary>
    /// Back works in steps: first it closes the popup, then it finishes editing (which saves), and
    /// only then does it save and return to GameMenu.
    /// </summary>
    public void ClickBack()
    {
        if (popupOpenFlag)
        {
            ClickCloseBigCard();
            return;
        }
        if (editingDeckFlag)
        {
            ClickDoneEditing();
            return;
        }
        playerData.SavePlayerData();
        SceneManager.LoadScene("GameMenu");
    }

    public void ClickedListItem()
    {
        if (bigCardDisplay.gameObject.activeSelf)
        {
            ClickCloseBigCard();
        }
    }

    /// <summary>
    /// Ignores the request if a popup is already open or the card has no raw data, so one big card
    /// at most is ever shown.
    /// </summary>
    public void BigDisplayCard(AlbumCard card)
    {
        if (popupOpenFlag || card.rawCardData == null)
        {
            return;
        }
        popupOpenFlag = true;
        bigCardDisplay.SetRawCardData(card.rawCardData, cardSprites, 0);
        bigCardDisplay.gameObject.SetActive(true);
        menuShade.SwitchShade(true, true);
    }

    public void ClickCloseBigCard()
    {
        bigCardDisplay.gameObject.SetActive(false);
        menuShade.SwitchShade(false, true);
        popupOpenFlag = false;
    }

    /// <summary>
    /// Starts a drag only in edit mode, with no popup open and no other drag active. It records the
    /// start position so the card can be put back on release.
    /// </summary>
    public bool DraggingLibraryCard(AlbumCard card)
    {
        if (!editingDeckFlag || popupOpenFlag || draggedAlbumCard != null || draggedListItem != null)
        {
            return false;
        }
        draggedAlbumCard = card;
        draggedAlbumCardStartPos = card.transform.position;
        return true;
    }

    /// <summary>
    /// Turns off list scrolling so that dragging an item doesn't scroll the list. Update turns it
    /// back on when the item is dropped.
    /// </summary>
    public bool DraggingListItem(CardListItemScript item)
    {
        if (!editingDeckFlag || popupOpenFlag || draggedAlbumCard != null || draggedListItem != null)
        {
            return false;
        }
        draggedListItem = item;
        cardListHolder.EnableListScroll(false);
        return true;
    }

    /// <summary>
    /// The album card follows the pointer and keeps its original z. A list item is not moved here.
    /// While button 0 is held, it returns early, so the drop is handled in the first frame after
    /// release.
    /// </summary>
    private void Update()
    {
        if (draggedAlbumCard == null && draggedListItem == null)
        {
            return;
        }
        // Without a main camera it falls back to raw screen coordinates, which deckListMinX is
        // then compared against.
        Vector3 pointer = Camera.main != null ? Camera.main.ScreenToWorldPoint(Input.mousePosition) : Input.mousePosition;
        if (draggedAlbumCard != null)
        {
            draggedAlbumCard.transform.position = new Vector3(pointer.x, pointer.y, draggedAlbumCardStartPos.z);
        }
        if (Input.GetMouseButton(0))
        {
            return;
        }

        // Both cases use one threshold: album cards are added when dropped at or right of it, and
        // list items are removed when dropped left of it.
        bool overDeckList = pointer.x >= deckListMinX;
        if (draggedAlbumCard != null)
        {
            AlbumCard card = draggedAlbumCard;
            // The drag state is cleared and the card is put back before the add, so a rejected add
            // still leaves the album card where it started.
            draggedAlbumCard = null;
            card.transform.position = draggedAlbumCardStartPos;
            card.beingDraggedFlag = false;
            if (overDeckList)
            {
                AddCardToEditedDeck(card.rawCardData);
            }
        }
        else
        {
            CardListItemScript item = draggedListItem;
            draggedListItem = null;
            item.beingDraggedFlag = false;
            cardListHolder.EnableListScroll(true);
            if (!overDeckList)
            {
                RemoveCardFromEditedDeck(item.rawCard);
            }
        }
    }

    public bool AddCardToEditedDeck(RawCardScript card)
    {
        if (editedDeck == null || card == null)
        {
            return false;
        }
        // Rejects the card when every owned copy is already in the deck (for example, 2 owned and
        // 2 in the deck) or when the deck's own AddCard refuses it.
        if (playerData.ownedCardsCollection.GetOwnedCopies(card) <= editedDeck.CardCopiesInDeck(card) || !editedDeck.AddCard(card))
        {
            return false;
        }
        RefreshEditedDeck(card);
        return true;
    }

    public void RemoveCardFromEditedDeck(RawCardScript card)
    {
        // Ignores a card with no copies in the deck, so a stray drop changes nothing.
        if (editedDeck == null || card == null || editedDeck.CardCopiesInDeck(card) == 0)
        {
            return;
        }
        editedDeck.RemoveCard(card);
        RefreshEditedDeck(null);
    }

    /// <summary>
    /// newCard is the card just added, and null after a removal. Both the list and the album's
    /// in-deck marks are refreshed from editedDeck.
    /// </summary>
    private void RefreshEditedDeck(RawCardScript newCard)
    {
        editedDeck.lastEditTime = DateTime.Now;
        cardListHolder.DisplayDeckInfo(editedDeck, newCard);
        albumManager.UpdateCardsInDeck(true, editedDeck);
    }
}
