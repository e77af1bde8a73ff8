/*
 * Drives the closed-deck menu in one of two modes, chosen in Start from the player data: picking
 * one of three offered decks, or reviewing the deck already chosen. Clicking an offered deck
 * highlights it, lists its cards through listHolder and enables the choose button. Confirming
 * calls the player data behind the blocking overlay and, on success, loads the battle scene.
 * Abilities of offered decks can be previewed in a floating panel, and the offer can be refreshed
 * after a confirmation popup, which also updates gems. Scene changes fade the shade to black and
 * fade the music before loading.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using PlayFab;
using System.Linq;

public class ClosedDeckManager : MonoBehaviour
{
    /// <summary>
    /// Offset added to an ability icon's position to place the floating power panel.
    /// </summary>
    public float xOffset, yOffset; 
    public CardSprites cardSprites;
    public ClosedDeckListHolder listHolder;

    public GameObject chooseDeckGroup, reviewDeckGroup;
    public ClickButtonNavigation closedDeck1, closedDeck2, closedDeck3, chooseDeckButton;
    public ClickToggleNavigation seeDeckButton;
    public TMPro.TextMeshPro chooseDeckInstructions;

    public GemCounter gemCounter;

    public MessagePopup confirmRefreshDecksPopup;
    public PowerToDisplay reviewDeckPower1, reviewDeckPower2, chooseDeckPower1, chooseDeckPower2, chooseDeckPower3, chooseDeckPower4, chooseDeckPower5, chooseDeckPower6, floatingPower;
    public AlbumCard deckWarlordCard1, deckWarlordCard2, deckWarlordCard3, deckWarlordReview;
    public TutorialPointer tutorialPointer;
    public Shade menuShade, masterShade;
    public FadingAudioSource bgAudio;

    /// <summary>
    /// Set in Start when a deck is already chosen, and makes deck-selection clicks do nothing.
    /// </summary>
    private bool reviewMode;
    /// <summary>
    /// Index of the highlighted offered deck; it stays -1 until one is clicked, which keeps
    /// ClickChooseDeck inert.
    /// </summary>
    private int chosenDeckIndex = -1;

    private BlockingOverlay _blockingOverlay;
    public BlockingOverlay blockingOverlay
    {
        // Found by name on first access and then cached, so the scene needs an active object named
        // BlockingOverlay that carries the component.
        get 
        {
            if(_blockingOverlay == null)
            {
                blockingOverlay = GameObject.Find("BlockingOverlay").GetComponent<BlockingOverlay>();
            } 
            return _blockingOverlay;
        }
        private set
        {
            _blockingOverlay = value;
        }
    }

    public PlayerDataManager playerData { get; private set; }

    void Start()
    {
        var playerDataObject = GameObject.Find("PlayerDataManager");
        // Without the persistent player data the menu cannot run, so the intro scene is loaded and
        // setup stops.
        if (playerDataObject == null)
        {
            Debug.Log("Can't find PlayerDataManager from CardsMenuManager. Loading Intro scene");
            SceneManager.LoadScene("Intro");
            return;
        }
        this.playerData = playerDataObject.GetComponent<PlayerDataManager>();
        GameMenuManager.currentScene = CurrentScene.DeckMenu;

        masterShade.SwitchBlack();
        masterShade.SwitchShade(false, true, 1);

        //
        // Update Player Gems
        //
        gemCounter.UpdateGemCounter(playerData.playerGems);
        //
        //
        //  If user is not playing on a closed deck, show the choose deck screen
        //
        this.confirmRefreshDecksPopup.gameObject.SetActive(false);

        if(!playerData.IsClosedDeckChosen())
        {
            Debug.Log("Select deck mode");
            this.chooseDeckGroup.SetActive(true);
            this.reviewDeckGroup.SetActive(false);

            SetupDecksChoice(playerData.GetClosedDecksToChooseFrom());

        }
        else
        {
            Debug.Log("Review deck mode");
            this.chooseDeckGroup.SetActive(false);
            this.reviewDeckGroup.SetActive(true);
            reviewMode = true;
            var deck = playerData.GetPlayerClosedDeck();
            // If the chosen deck cannot be loaded, the player is sent back to the game menu.
            if (deck == null)
                ClickBack();
            else
                SetupDeckReview(deck);
        }
        //
        // Start playing Music
        //
        if (GameStaticData.musicOn)
        {
            Debug.Log("Starting bgAudio");
            bgAudio.Play(1f);
        }
    }


    /// <summary>
    /// Expects at least three decks, since indexes 0 to 2 fill the three warlord cards and two
    /// ability slots each. All highlights are reset, and the choose and see buttons stay hidden
    /// until a deck is clicked. The tutorial pointer appears only when arenaRuns is 0.
    /// </summary>
    public void SetupDecksChoice(List<PrebuiltDeck> decks)
    {
        deckWarlordCard1.SetRawCardData(decks[0].deckHero, cardSprites, (int)decks[0].chosenHeroPower);
        deckWarlordCard2.SetRawCardData(decks[1].deckHero, cardSprites, (int)decks[1].chosenHeroPower);
        deckWarlordCard3.SetRawCardData(decks[2].deckHero, cardSprites, (int)decks[2].chosenHeroPower);

        SetAbilities(decks[0], chooseDeckPower1, chooseDeckPower2);
        SetAbilities(decks[1], chooseDeckPower3, chooseDeckPower4);
        SetAbilities(decks[2], chooseDeckPower5, chooseDeckPower6);
        //
        //
        //  Setup initial states
        //
        //
        closedDeck1.pressedState = false;
        closedDeck2.pressedState = false;
        closedDeck3.pressedState = false;

        chooseDeckButton.gameObject.SetActive(false);
        floatingPower.gameObject.SetActive(false);
        seeDeckButton.gameObject.SetActive(false);

        chooseDeckInstructions.text = I2.Loc.ScriptLocalization.Get("MenuDeck/ClosedDeck/Instructions");
        this.listHolder.ClearListHolder();

        if(this.playerData.arenaRuns == 0)
        {
            ShowInstructions();
        }
    }

    void ShowInstructions()
    {
        tutorialPointer.StartPointer(TutorialPointerActions.clickInPosition, deckWarlordCard1.cardImage.transform.position, deckWarlordCard1.cardImage.transform.position, PointerRelativePos.right);
    }

    /// <summary>
    /// Set deck to review
    /// </summary>
    public void SetupDeckReview(PrebuiltDeck currentDeck)
    {
        // Review mode uses only the first deck button, so the other two are hidden.
        deckWarlordReview.SetRawCardData(currentDeck.deckHero, cardSprites, (int)currentDeck.chosenHeroPower);
        closedDeck2.gameObject.SetActive(false);
        closedDeck3.gameObject.SetActive(false);

        // Uses the localized name keyed by deckId when one exists, and otherwise falls back to the
        // deck's own deckName.
        chooseDeckInstructions.text =  string.IsNullOrEmpty(I2.Loc.ScriptLocalization.Get("MenuDeck/SealedDeckName/" + currentDeck.deckId))? 
            currentDeck.deckName : I2.Loc.ScriptLocalization.Get("MenuDeck/SealedDeckName/" + currentDeck.deckId);
        Debug.Log("SetupDeckReview deckName " + currentDeck.deckName + ", deckId " + currentDeck.deckId + ", loc " + I2.Loc.ScriptLocalization.Get("MenuDeck/SealedDeckName/" + currentDeck.deckId));

        this.listHolder.DisplayDeckInfo(new CardDeck(currentDeck));
        SetAbilities(currentDeck, reviewDeckPower1, reviewDeckPower2);
    }

    /// <summary>
    /// Fills up to two slots. The chosen trait goes first, and the chosen defense bonus takes the
    /// second slot if the trait was shown, else the first. An index past its array skips that
    /// ability: a hero with no traits shows only the bonus, in firstSlot.
    /// </summary>
    void SetAbilities(PrebuiltDeck currentDeck, PowerToDisplay firstSlot, PowerToDisplay secondSlot)
    {
        firstSlot.gameObject.SetActive(false);
        secondSlot.gameObject.SetActive(false);
        if(currentDeck.deckHero.heroTrait.Length > (int)currentDeck.chosenHeroTrait)
        {
            firstSlot.SetupPassiveSkill(currentDeck.deckHero.heroTrait[(int)currentDeck.chosenHeroTrait]);
            firstSlot.gameObject.SetActive(true);
        }

        if(currentDeck.deckHero.defenseBonus.Length > (int)currentDeck.chosenDefenseBonus)
        {
            var activeSlot = firstSlot.gameObject.activeSelf? secondSlot : firstSlot;
            activeSlot.SetupPassiveSkill(currentDeck.deckHero.defenseBonus[(int)currentDeck.chosenDefenseBonus]);
            activeSlot.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Previews work only in choose mode. When the hero has the chosen trait, secondAbility selects
    /// between the trait and the defense bonus. Otherwise either request shows the bonus, which
    /// matches SetAbilities putting the bonus in the first slot.
    /// </summary>
    void ShowFloatingAbility(Vector2 clickPos, int deckIndex, bool secondAbility)
    {
        if (playerData.IsClosedDeckChosen())
            return;

        PrebuiltDeck currentDeck = playerData.GetClosedDecksToChooseFrom()[deckIndex];
        if(currentDeck.deckHero.heroTrait.Length > (int)currentDeck.chosenHeroTrait)
        {
            if (!secondAbility)
            {
                floatingPower.SetupPassiveSkill(currentDeck.deckHero.heroTrait[(int)currentDeck.chosenHeroTrait]);
            }
            else
                floatingPower.SetupPassiveSkill(currentDeck.deckHero.defenseBonus[(int)currentDeck.chosenDefenseBonus]);
        }
        else
        {
            floatingPower.SetupPassiveSkill(currentDeck.deckHero.defenseBonus[(int)currentDeck.chosenDefenseBonus]);
        }

        floatingPower.transform.position = new Vector2(clickPos.x + xOffset, clickPos.y + yOffset);
        floatingPower.gameObject.SetActive(true);
    }

    /// <summary>
    /// Maps slots 1 to 6 onto a deck and an ability: odd slots are the first ability and even slots
    /// the second, with deck (abilityIndex - 1) / 2, so 4 gives deck 1, second ability. Other
    /// values do nothing.
    /// </summary>
    public void ClickAbility(int abilityIndex)
    {
        switch(abilityIndex)
        {
            case 1:
                ShowFloatingAbility(this.chooseDeckPower1.powerImage.transform.position, 0, false);
                break; 
            
            case 2: 
                ShowFloatingAbility(this.chooseDeckPower2.powerImage.transform.position, 0, true);
                break;

            case 3: 
                ShowFloatingAbility(this.chooseDeckPower3.powerImage.transform.position, 1, false);
                break;

            case 4: 
                ShowFloatingAbility(this.chooseDeckPower4.powerImage.transform.position, 1, true);
                break;

            case 5: 
                ShowFloatingAbility(this.chooseDeckPower5.powerImage.transform.position, 2, false);
                break;

            case 6: 
                ShowFloatingAbility(this.chooseDeckPower6.powerImage.transform.position, 2, true);
                break;

            default: 
                break;
        }
    }

    /// <summary>
    /// Hides the panel whatever index is passed.
    /// </summary>
    public void StopClickingAbility(int abilityIndex)
    {
        floatingPower.gameObject.SetActive(false); 
    }

    public void ClickRefresh() {
        // The callback gets the player's choice, refreshes only on ok, and closes the popup either
        // way.
        StartCoroutine(confirmRefreshDecksPopup.OpenPopup());
        confirmRefreshDecksPopup.ShowMessage(I2.Loc.ScriptLocalization.Get("MenuDeck/ClosedDeck/RefreshDeck"), ok => {
            if (ok) {
                RefreshDecksToChoose();
            }
            StartCoroutine(confirmRefreshDecksPopup.ClosePopup(0.2f));
        });
    }

    /// <summary>
    /// The overlay spins during the request. On success the gem counter is updated and the new
    /// decks are shown; on failure only the overlay stops.
    /// </summary>
    private void RefreshDecksToChoose() {
        blockingOverlay.StartSpinning();
        this.playerData.RefreshClosedDecksToChooseFrom((result, error) => {
            blockingOverlay.StopSpinning();
            if (result) {
                UpdateGemsCounter();
                SetupDecksChoice(playerData.GetClosedDecksToChooseFrom());
            }
        });
    }

    public void ClickBack()
    {
        // Flags the game menu to reload dungeons before fading out to it.
        GameMenuManager.reloadDungeonsAfterMatch = true;
        StartCoroutine(ChangeScene("GameMenu"));
    }

    public void ClickChooseDeck()
    {
        if (chosenDeckIndex < 0)
        return;

        // The overlay stays up until the player data callback; the battle scene loads only on
        // success.
        blockingOverlay.StartSpinning();
        this.playerData.ChooseClosedDeck(chosenDeckIndex, (bool success, PlayFabError error) => {
            blockingOverlay.StopSpinning();
            if (success) {
                GameMenuManager.playMode = PlayModes.ClosedDeck;
                StartCoroutine(ChangeScene("Battle"));
            }
        });
    }

    public void ClickPlay()
    {
        // Loads the battle in closed-deck mode with no player-data call.
        GameMenuManager.playMode = PlayModes.ClosedDeck;
        StartCoroutine(ChangeScene("Battle"));
    }

    public void ClickDeck1()
    {
        ClickedDeck(0);
    }

    public void ClickDeck2()
    {
        ClickedDeck(1);
    }

    public void ClickDeck3()
    {
        ClickedDeck(2);
    }


    /// <summary>
    /// In choose mode, the clicked deck's button is pressed and the other two are released, and the
    /// tutorial pointer stops.
    /// </summary>
    private void ClickedDeck(int deckNumber)
    {
        if(reviewMode)
            return;

        tutorialPointer.StopAnim();
        closedDeck1.pressedState = deckNumber == 0;
        closedDeck2.pressedState = deckNumber == 1;
        closedDeck3.pressedState = deckNumber == 2;
        this.chosenDeckIndex = deckNumber;

        // The deck is fetched by the same index and wrapped in a CardDeck for the list and info
        // panel.
        PrebuiltDeck currentDeck = playerData.GetClosedDeckByIndex(chosenDeckIndex);

        var cardDeck = new CardDeck(currentDeck);
        this.listHolder.DisplayDeckInfo(cardDeck);

        chooseDeckButton.gameObject.SetActive(true);
        seeDeckButton.gameObject.SetActive(true);

        chooseDeckInstructions.text =  string.IsNullOrEmpty(I2.Loc.ScriptLocalization.Get("MenuDeck/SealedDeckName/" + currentDeck.deckId))? 
            currentDeck.deckName : I2.Loc.ScriptLocalization.Get("MenuDeck/SealedDeckName/" + currentDeck.deckId);
        Debug.Log("ClickedDeck deckName " + currentDeck.deckName + ", deckId " + currentDeck.deckId + ", loc " + I2.Loc.ScriptLocalization.Get("MenuDeck/SealedDeckName/" + currentDeck.deckId));
    }

    /// <summary>
    /// The music fade and the wait both use the shade's defaultTimeToSwitch, so the scene loads
    /// only once the fade has had that time.
    /// </summary>
    IEnumerator ChangeScene (string newScene) {
        masterShade.SwitchBlackAnim(true);
        if(GameStaticData.musicOn)
            bgAudio.FadeOut(masterShade.defaultTimeToSwitch);
        yield return new WaitForSeconds(masterShade.defaultTimeToSwitch);
        SceneManager.LoadScene(newScene);
    }

    public void UpdateGemsCounter()
    {
        // Differing values mean a gem change not yet shown; the counter is given both values, then
        // SyncGemCounters is called.
        if(playerData.tempPlayerGems != playerData.playerGems)
        {
            gemCounter.UpdateGemCounter(playerData.tempPlayerGems, playerData.playerGems);
            playerData.SyncGemCounters();
        }
    }

    private void Update()
    {
        // Escape is ignored while the overlay spins; otherwise it closes an open refresh popup or
        // leaves the scene.
        if (Input.GetKeyDown(KeyCode.Escape) && !blockingOverlay.isSpinning)
        {
            if(this.confirmRefreshDecksPopup.isActiveAndEnabled)
                StartCoroutine(confirmRefreshDecksPopup.ClosePopup(0.2f));
            else
                ClickBack();
        }
    }
}
