/*
 * Editor screen for custom enemy decks: a name, a hero card, hero attack, life and mana, one
 * active ability and a card list. Cards are picked from the full collection, which can be filtered
 * by name and army. Each CustomEnemy keeps live object references for editing and string ids for
 * JSON; Save fills the ids from the references before writing customDecks.json, and Load rebuilds
 * the references after reading it. PlayCurrentDeck turns the deck into a PrebuiltDeck in the
 * player data manager's custom list and loads the Battle scene. The deck's index there goes into
 * GameStaticData, so Start reopens the same deck on return and Back clears it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuDeckCreation : MonoBehaviour
{
    /// <summary>
    /// Fields marked NonSerialized live only at run time. heroId, cardIds and abilityName are what
    /// JsonUtility writes, and they are current only after Save.
    /// </summary>
    [System.Serializable]
    public class CustomEnemy
    {
        public string deckName;
        public int heroAttack;
        public int heroLife;
        public int heroMana;
        [System.NonSerialized]
        public RawCardScript hero;
        [System.NonSerialized]
        public ActiveAbility ability;
        public string abilityName;

        [System.NonSerialized]
        public List<RawCardScript> cardLibrary = new List<RawCardScript>();
        public List<string> cardIds = new List<string>();
        public string heroId;
        public bool isSaved;

        public CustomEnemy()
        {

        }

        /// <summary>
        /// Must run before serializing. A null hero or ability leaves the id or name saved earlier
        /// unchanged instead of clearing it.
        /// </summary>
        public void Save()
        {
            isSaved = true;

            if (this.hero != null)
            {
                heroId = hero.uniqueId;
            }

            cardIds = cardLibrary.Select(x => x.uniqueId).ToList();

            if (ability != null)
            {
                abilityName = ability.abilityDesc;
            }
        }

        /// <summary>
        /// Must run after deserializing. Cards are looked up by uniqueId, one entry per stored id,
        /// so duplicates come back as repeated entries.
        /// </summary>
        public void Load(CardsCollection cardCollection)
        {
            if (!string.IsNullOrEmpty(heroId))
            {
                this.hero = cardCollection.GetCard(heroId);
            }


            this.cardLibrary = new List<RawCardScript>();
            foreach (string str in cardIds)
            {
                RawCardScript card = cardCollection.GetCard(str);
                cardLibrary.Add(card);
            }

            foreach (RawCardScript rawCard in cardCollection.cardLibrary)
            {
                // The ability is found by its description. The search stops at the first card that
                // has a match, and the deck keeps ShallowCopy's result rather than that card's
                // ability object.
                if (ability == null && !string.IsNullOrEmpty(abilityName))
                {
                    if (rawCard.activeAbilities != null && rawCard.activeAbilities.Count > 0)
                    {
                        ActiveAbility found = rawCard.activeAbilities.Find(x => x.abilityDesc == abilityName);
                        ability = found != null ? found.ShallowCopy() : null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// JsonUtility needs an object at the top level, so the list of decks is wrapped in this class.
    /// </summary>
    [System.Serializable]
    private class CustomEnemyList
    {
        public List<CustomEnemy> decks = new List<CustomEnemy>();
    }

    [SerializeField]
    private CardsCollection cardsCollection;
    [SerializeField]
    private InputField newDeckInputField;
    [SerializeField]
    private Dropdown existingDecks;
    [SerializeField]
    private GameObject currentDeckRoot;
    [SerializeField]
    private InputField renameDeckInputField;

    [SerializeField]
    private Transform cardListContainer;
    [SerializeField]
    private DeckCreationCardItem cardListItemPrefab;
    [SerializeField]
    private ToggleGroup cardListToggleGroup;
    [SerializeField]
    private Transform deckContainer;
    [SerializeField]
    private DeckCreationDeckItem deckItemPrefab;
    [SerializeField]
    private ToggleGroup deckToggleGroup;

    [SerializeField]
    private InputField cardNameFilter;
    [SerializeField]
    private Dropdown armyFilter;

    [SerializeField]
    private Image heroPortrait;
    [SerializeField]
    private InputField heroAttackField;
    [SerializeField]
    private InputField heroLifeField;
    [SerializeField]
    private InputField heroManaField;
    [SerializeField]
    private Text heroName;
    [SerializeField]
    private Dropdown abilities;

    private List<DeckCreationDeckItem> deckItemList = new List<DeckCreationDeckItem>();
    private List<DeckCreationCardItem> cardItemList = new List<DeckCreationCardItem>();

    private List<RawCardScript> filteredCards;
    private bool useArmyFilter;
    private CardArmy armyToFilter;

    private List<CustomEnemy> enemyDecks = new List<CustomEnemy>();

    private CustomEnemy currentDeck;

    private List<ActiveAbility> availableAbilities = new List<ActiveAbility>();

    private void Start()
    {
        // The army dropdown gets one option per CardArmy name. OnArmyFilteredChanged parses these
        // names back with Enum.Parse, and any option labelled "All" turns the army filter off.
        armyFilter.AddOptions(System.Enum.GetValues(typeof(CardArmy)).Cast<CardArmy>().Select(x => x.ToString()).ToList());

        filteredCards = cardsCollection.cardLibrary;
        foreach (RawCardScript card in filteredCards)
        {
            // availableAbilities and the dropdown options are both filled in this loop in the same
            // order, so a dropdown position names a list entry.
            availableAbilities.AddRange(card.activeAbilities);
            foreach (ActiveAbility ability in card.activeAbilities)
            {
                var option = new Dropdown.OptionData(ability.abilityDesc);
                abilities.options.Add(option);
            }

            // One list row is made per card in the whole library. Filtering later only shows or
            // hides these rows and never rebuilds them.
            var item = Instantiate(cardListItemPrefab);
            item.gameObject.SetActive(true);
            item.transform.SetParent(cardListContainer);
            item.transform.localScale = Vector3.one;
            item.Setup(card);
            cardItemList.Add(item);
        }

        string filePath = Application.persistentDataPath + "/customDecks.json";
        if (File.Exists(filePath))
        {
            CustomEnemyList savedDecks = JsonUtility.FromJson<CustomEnemyList>(File.ReadAllText(filePath));
            if (savedDecks != null && savedDecks.decks != null)
            {
                // A file that parses to nothing leaves the empty list in place.
                enemyDecks = savedDecks.decks;
            }

            foreach (CustomEnemy enemy in enemyDecks)
            {
                enemy.Load(cardsCollection);
                var option = new Dropdown.OptionData(enemy.deckName);
                existingDecks.options.Add(option);
            }

            // A valid index means the screen is being reopened after a practice battle. The deck
            // is matched by name between the player data list and the saved decks.
            if (GameStaticData.customDeckCreationDeckIndex >= 0 && GameStaticData.customDeckCreationDeckIndex < PlayerDataManager.singletonManager.customCreationDecks.deckCollection.Count)
            {
                PrebuiltDeck prebuiltDeck = PlayerDataManager.singletonManager.customCreationDecks.deckCollection[GameStaticData.customDeckCreationDeckIndex];
                currentDeck = enemyDecks.Find(x => x.deckName == prebuiltDeck.deckName);
                if (currentDeck != null)
                {
                    currentDeckRoot.SetActive(true);
                    LoadCurrentDeck();
                }
            }
            else
            {
                GameStaticData.customDeckCreationDeckIndex = -1;
            }
        }
    }

    public void AddCardToDeck()
    {
        if (cardListToggleGroup.AnyTogglesOn())
        {
            var enumerator = cardListToggleGroup.ActiveToggles().GetEnumerator();
            if (enumerator.MoveNext())
            {
                // The first active toggle gives the chosen row, and the card is found by its
                // displayed name, so two cards with the same name resolve to the first one.
                RawCardScript card = filteredCards.Find(x => x.cardName == enumerator.Current.GetComponent<DeckCreationCardItem>().cardName.text);
                currentDeck.cardLibrary.Add(card);
                AddCardDeckItem(card);
            }
        }
    }

    private void AddCardDeckItem(RawCardScript cardScript)
    {
        // The count is taken after the card is added, so it includes the new copy. Adding a third
        // copy of a card updates its row to 3.
        int cardCount = currentDeck.cardLibrary.FindAll(x => x.cardName == cardScript.cardName).Count;
        DeckCreationDeckItem deckItem = deckItemList.Find(x => x.cardName.text == cardScript.cardName);
        if (deckItem == null)
        {
            deckItem = Instantiate(deckItemPrefab);
            deckItem.gameObject.SetActive(true);
            deckItem.transform.SetParent(deckContainer);
            deckItem.transform.localScale = Vector3.one;
            deckItem.Setup(cardScript, 1);
            // Turning the row on selects it in the deck toggle group, so Remove acts on the card
            // just added.
            deckItem.GetComponent<Toggle>().isOn = true;
            deckItemList.Add(deckItem);
        }
        else
        {
            deckItem.Setup(cardScript, cardCount);
            deckItem.GetComponent<Toggle>().isOn = true;
        }
    }

    public void RemoveCardFromDeck()
    {
        if (deckToggleGroup.AnyTogglesOn())
        {
            var enumerator = deckToggleGroup.ActiveToggles().GetEnumerator();
            if (enumerator.MoveNext())
            {
                var deckItemRef = enumerator.Current.GetComponent<DeckCreationDeckItem>();
                // The matches are collected before removing one, so the count includes the removed
                // copy. With 3 copies the row then reads "x 2"; with 1 the row is destroyed.
                List<RawCardScript> cards = currentDeck.cardLibrary.FindAll(x => x.cardName == deckItemRef.cardName.text);
                if (cards.Count > 0)
                {
                    currentDeck.cardLibrary.Remove(cards[0]);
                }

                if (cards.Count == 1)
                {
                    deckItemList.Remove(deckItemRef);
                    DestroyImmediate(deckItemRef.gameObject);
                }
                else
                {
                    deckItemRef.cardQuantity.text = string.Format("x {0}", cards.Count - 1);
                }
            }
        }
    }

    public void FilterCards()
    {
        if (!string.IsNullOrEmpty(cardNameFilter.text))
        {
            // The name filter is a case-insensitive substring match. The army filter, when on,
            // then narrows that result.
            filteredCards = cardsCollection.cardLibrary.FindAll(x => x.cardName.ToLower().Contains(cardNameFilter.text.ToLower()));
        }
        else
        {
            filteredCards = cardsCollection.cardLibrary;
        }

        if (useArmyFilter)
        {
            filteredCards = filteredCards.FindAll(x => x.cardArmy == armyToFilter);
        }

        foreach (DeckCreationCardItem cardItem in cardItemList)
        {
            // Rows are matched to filtered cards by displayed name.
            cardItem.gameObject.SetActive(filteredCards.Find(x => x.cardName == cardItem.cardName.text) != null);
        }
    }

    public void OnArmyFilteredChanged(int index)
    {
        string option = armyFilter.options[index].text;
        if (option == "All")
        {
            useArmyFilter = false;
        }
        else
        {
            useArmyFilter = true;
            armyToFilter = (CardArmy)System.Enum.Parse(typeof(CardArmy), option);
        }
        FilterCards();
    }

    public void SetHero()
    {
        if (cardListToggleGroup.AnyTogglesOn())
        {
            var enumerator = cardListToggleGroup.ActiveToggles().GetEnumerator();
            if (enumerator.MoveNext())
            {
                RawCardScript card = filteredCards.Find(x => x.cardName == enumerator.Current.GetComponent<DeckCreationCardItem>().cardName.text);
                heroPortrait.sprite = card.cardSprite;
                currentDeck.hero = card;
                heroName.text = currentDeck.hero.cardName;
            }
        }
    }

    public void ChangeHeroAttack()
    {
        // int.Parse throws FormatException on empty or non-numeric text, and the stored value then
        // stays as it was.
        currentDeck.heroAttack = int.Parse(heroAttackField.text);
    }

    public void ChangeHeroLife()
    {
        currentDeck.heroLife = int.Parse(heroLifeField.text);
    }

    public void ChangeHeroMana()
    {
        currentDeck.heroMana = int.Parse(heroManaField.text);
    }

    public void CreateDeck()
    {
        currentDeck = new CustomEnemy();
        currentDeck.deckName = newDeckInputField.text;
        currentDeckRoot.SetActive(true);
        Dropdown.OptionData newOption = new Dropdown.OptionData(currentDeck.deckName);
        existingDecks.options.Add(newOption);
        // The new deck becomes the selected dropdown option. It is appended to enemyDecks so
        // SaveDecks writes it.
        existingDecks.value = existingDecks.options.IndexOf(newOption);
        existingDecks.RefreshShownValue();
        enemyDecks.Add(currentDeck);
    }

    public void SaveDecks()
    {
        foreach (CustomEnemy enemy in enemyDecks)
        {
            enemy.Save();
        }

        CustomEnemyList savedDecks = new CustomEnemyList();
        savedDecks.decks = enemyDecks;
        // Overwrites the whole file with the current list. Deletes and renames only reach disk
        // through this call.
        File.WriteAllText(Application.persistentDataPath + "/customDecks.json", JsonUtility.ToJson(savedDecks));
    }

    public void OnExistingDeckSelected(int deckIndex)
    {
        // An index with no matching deck leaves currentDeck as it was, and it is still reloaded
        // into the UI.
        if (deckIndex < enemyDecks.Count)
        {
            currentDeckRoot.SetActive(true);
            currentDeck = enemyDecks[deckIndex];
        }
        LoadCurrentDeck();
    }

    public void OnAbilitySelected(int abilityIndex)
    {
        // The ability is read from the dropdown's current value, relying on the shared order set
        // in Start. A copy is stored so later changes to manaCost stay on this deck.
        currentDeck.ability = availableAbilities[abilities.value].ShallowCopy();
    }

    private void ClearCurrentDeck()
    {
        foreach (DeckCreationDeckItem deckItem in deckItemList)
        {
            DestroyImmediate(deckItem.gameObject);
        }

        renameDeckInputField.text = string.Empty;
        deckItemList.Clear();
        heroPortrait.sprite = null;
        heroName.text = string.Empty;
        heroAttackField.text = string.Empty;
        // Mana resets to "0" while the other hero fields are blanked.
        heroManaField.text = "0";
        heroLifeField.text = string.Empty;
    }

    private void LoadCurrentDeck()
    {
        ClearCurrentDeck();

        // Rebuilding one card at a time folds duplicates into one row. For example, [A, A, B]
        // gives row A at 1, then A at 2, then row B.
        foreach (RawCardScript card in currentDeck.cardLibrary)
        {
            AddCardDeckItem(card);
        }

        if (currentDeck.hero != null)
        {
            heroPortrait.sprite = currentDeck.hero.cardSprite;
            heroName.text = currentDeck.hero.cardName;
        }

        renameDeckInputField.text = currentDeck.deckName;
        heroAttackField.text = currentDeck.heroAttack.ToString();
        heroLifeField.text = currentDeck.heroLife.ToString();
        heroManaField.text = currentDeck.heroMana.ToString();

        if (currentDeck.ability != null)
        {
            abilities.value = abilities.options.IndexOf(abilities.options.Find(x => x.text == currentDeck.ability.abilityDesc));
        }
    }

    public void DeleteCurrentDeck()
    {
        // The UI is cleared before the null check, so it empties even when no deck is open.
        ClearCurrentDeck();

        if (currentDeck == null)
            return;

        currentDeckRoot.SetActive(false);
        enemyDecks.Remove(currentDeck);

        if (PlayerDataManager.singletonManager != null)
        {
            // Any practice copy with the same name is also dropped from the player data list.
            PrebuiltDeck existingDeck = PlayerDataManager.singletonManager.customCreationDecks.deckCollection.Find(x => x.deckName == currentDeck.deckName);
            if (existingDeck != null)
            {
                PlayerDataManager.singletonManager.customCreationDecks.deckCollection.Remove(existingDeck);
            }
        }

        existingDecks.options.Remove(existingDecks.options.Find(x => x.text == currentDeck.deckName));
        existingDecks.RefreshShownValue();
        currentDeck = null;

        if (existingDecks.options.Count > 0)
        {
            // Keeps the selection in range. Deleting the last of 3 options while index 2 is
            // selected moves the selection to index 1, and that deck is loaded.
            int selectedIndex = Mathf.Min(existingDecks.value, existingDecks.options.Count - 1);
            existingDecks.value = selectedIndex;
            existingDecks.RefreshShownValue();
            OnExistingDeckSelected(selectedIndex);
        }
    }

    public void RenameCurrentDeck()
    {
        if (PlayerDataManager.singletonManager != null)
        {
            // Dropping the practice copy under the old name makes PlayCurrentDeck build a new one
            // under the new name.
            PrebuiltDeck deck = PlayerDataManager.singletonManager.customCreationDecks.deckCollection.Find(x => x.deckName == currentDeck.deckName);
            if (deck != null)
            {
                PlayerDataManager.singletonManager.customCreationDecks.deckCollection.Remove(deck);
            }
            Destroy(deck);
        }

        // The dropdown label is found by the old name, so it must change before deckName does.
        existingDecks.options.Find(x => x.text == currentDeck.deckName).text = renameDeckInputField.text;
        existingDecks.RefreshShownValue();
        currentDeck.deckName = renameDeckInputField.text;
    }

    public void PlayCurrentDeck()
    {
        if (currentDeck.hero == null)
            return;

        // A practice deck with the same name is reused, otherwise a new one is added. Either way
        // its contents are replaced below.
        var prebuiltDeck = PlayerDataManager.singletonManager.customCreationDecks.deckCollection.Find(x => x.deckName == currentDeck.deckName);
        if (prebuiltDeck == null)
        {
            prebuiltDeck = ScriptableObject.CreateInstance<PrebuiltDeck>();
            PlayerDataManager.singletonManager.customCreationDecks.deckCollection.Add(prebuiltDeck);
        }

        // The list is assigned by reference, so the practice deck shares the editor's card list
        // object.
        prebuiltDeck.cardLibrary = currentDeck.cardLibrary;
        prebuiltDeck.deckName = currentDeck.deckName;
        // The hero is cloned so the type, id, ability and stat changes below do not touch the card
        // in the collection.
        prebuiltDeck.deckHero = Instantiate(currentDeck.hero);
        prebuiltDeck.deckHero.cardType = CardTypeOptions.hero;
        prebuiltDeck.deckHero.uniqueId = string.Empty;
        prebuiltDeck.deckHero.activeAbilities = new List<ActiveAbility>();
        prebuiltDeck.deckHero.hasActiveAbility = false;
        if (currentDeck.ability != null)
        {
            prebuiltDeck.deckHero.activeAbilities.Add(currentDeck.ability);
            prebuiltDeck.deckHero.hasActiveAbility = true;
            // The same ability object was just added to the hero, so the hero's copy gets the
            // deck's mana cost too.
            currentDeck.ability.manaCost = currentDeck.heroMana;
        }
        prebuiltDeck.deckHero.attack = currentDeck.heroAttack;
        prebuiltDeck.deckHero.maxHealth = currentDeck.heroLife;
        // Saving the index lets Start reopen this deck when the player comes back from the battle.
        GameStaticData.customDeckCreationDeckIndex = PlayerDataManager.singletonManager.customCreationDecks.deckCollection.IndexOf(prebuiltDeck);
        GameMenuManager.playMode = PlayModes.Practice;
        SceneManager.LoadScene("Battle");
    }

    public void Back()
    {
        GameStaticData.customDeckCreationDeckIndex = -1;
        SceneManager.LoadScene("CardsMenu");
    }
}
