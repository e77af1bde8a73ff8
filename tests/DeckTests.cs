/*
 * Drives the game's menu scenes with scripted commands (clicks, drags, typed text, sent messages,
 * waits) and checks the rendered screen text, the files saved in the game's folder, the server
 * account records and the live PlayerDataManager. Helpers build the starting states, each on top
 * of the last: a named new player at the main menu, then the cards menu, or a registered player
 * who has entered the sealed arena. Engine.Errors is cleared after setup and checked empty at the
 * end, so any error logged during the steps fails the test. Two helpers point HOME at a temporary
 * folder, so the scenes that write to the user's documents or desktop write there, and a log
 * listener captures the screen at each screenshot request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayFab;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The card album and the decks: "CardsMenu", "ClosedDeckMenu", "DeckCreation"; the card texts: "CardTexts".
public class DeckTests
{
    /// <summary>
    /// Album prefixes the cards menu's own paths; List names a row of the deck's card list, which
    /// the deck-editing tests drag like an album card.
    /// </summary>
    const string Album = "CardsMenuManager/", List = "CardsMenuManager/cardListHolder/listTransform/cardListItemPrefab(Clone)";

    // A new player (the Elves warlord and its starter deck) at the main menu, past the name popup.
    static Game AtMainMenu()
    {
        // Typing a name and clicking OK closes the name popup, which the battle tests'
        // unregistered path instead closes with a sent message.
        Game game = Game.NewPlayerAtMainMenu().Do("type GameMenuManager/chooseNamePopup/inputFieldUsername Tina",
            "click GameMenuManager/chooseNamePopup/okButton");
        // Setup logs are cleared so that only errors raised by the test's own steps reach its
        // final Assert.Empty.
        Engine.Errors.Clear();
        return game;
    }

    static Game AtCardsMenu()
    {
        // ClickCards switches the scene straight away; the assertion that follows catches a menu
        // that failed to load before any album step runs.
        Game game = AtMainMenu().Do("send GameMenuManager ClickCards");
        Assert.Equal("CardsMenu", game.Scene);
        return game;
    }

    /// <summary>
    /// Looked up by name on each call, so it returns the object that is live after a scene change
    /// rather than a stale reference.
    /// </summary>
    static PlayerDataManager PlayerData() { return GameObject.Find("PlayerDataManager").GetComponent<PlayerDataManager>(); }

    static string Saved(Game game, string prefix)
    {
        // Single requires exactly one file in the game's folder starting with the prefix; none or
        // several throws and fails the test.
        return File.ReadAllText(Directory.GetFiles(game.Folder, prefix + "*").Single());
    }

    [Fact]
    public void AlbumPagesArmiesFiltersAndTheBigCard()
    {
        using (Game game = AtCardsMenu())
        {
            // The album opens on the last page, 3 of 3, with the Elf Scout first; stepping back
            // shows page 2 and a different army's card.
            Assert.Contains(Album + "pageNumber: 3/3", game.Screen());
            Assert.Contains("albumCard0/nameText: Elf Scout", game.Screen());
            game.Do("click CardsMenuManager/previousButton");
            Assert.Contains(Album + "pageNumber: 2/3", game.Screen());
            Assert.Contains("albumCard0/nameText: Young Dragon", game.Screen());
            // Picking army0 returns to page 3/3, so the first army's cards fill the pages the menu
            // opened on.
            game.Do("click CardsMenuManager/armyListManager/army0");
            Assert.Contains(Album + "pageNumber: 3/3", game.Screen());
            // A mana filter of 4 leaves a single card, the Stag Rider; albumCard1 being absent
            // shows nothing else matched.
            game.Do("send CardsMenuManager/manaPicker ClickedManaItem 4");
            Assert.Contains("albumCard0/nameText: Stag Rider", game.Screen());
            Assert.DoesNotContain("albumCard1/", game.Screen());
            // Sending -1 lifts the mana filter before the Ranged filter applies, otherwise both
            // would narrow the album together.
            game.Do("send CardsMenuManager/manaPicker ClickedManaItem -1", "click CardsMenuManager/filterButton", "send CardsMenuManager/albumFilterPopup ClickRanged");
            Assert.Contains("albumCard0/nameText: Elf Ranger", game.Screen());
            Assert.DoesNotContain("albumCard1/", game.Screen());
            // With the filters cleared and the popup closed, slot 2 holds the Elf Ranger, so
            // clicking it opens that card's big view.
            game.Do("send CardsMenuManager/albumFilterPopup ClickClearFilters", "send CardsMenuManager ClickCloseFilterPopup", "click CardsMenuManager/albumCard2");
            Assert.Contains("bigCardDisplay/nameText: Elf Ranger", game.Screen());
            game.Do("send CardsMenuManager ClickCloseBigCard");
            Assert.DoesNotContain("bigCardDisplay", game.Screen());
            Assert.Empty(Engine.Errors);
            game.Do("send CardsMenuManager ClickBack");
            Assert.Equal("GameMenu", game.Scene);
        }
    }

    // Runs the test's part in a temporary HOME holding the user's folder (Documents, Desktop), which .NET names only
    // when it exists; HOME is put back and the temporary one removed after.
    static void InTemporaryHome(string userFolder, Action<string> run)
    {
        // HOME is saved before the change so the finally block can restore it; the temporary
        // folder is new and unique on each call.
        string home = Environment.GetEnvironmentVariable("HOME"), temp = Directory.CreateTempSubdirectory().FullName;
        // The user folder is made before HOME is switched, so it already exists when the scene
        // looks it up.
        Directory.CreateDirectory(Path.Combine(temp, userFolder));
        Environment.SetEnvironmentVariable("HOME", temp);
        try
        {
            // The callback receives the user folder's full path, where the scenes are expected to
            // write.
            run(Path.Combine(temp, userFolder));
        }
        finally
        {
            // Restored in finally, so a failed assertion inside run still leaves HOME as it was
            // for later tests.
            Environment.SetEnvironmentVariable("HOME", home);
            // The recursive delete also removes whatever the scene wrote under the temporary home.
            Directory.Delete(temp, true);
        }
    }

    // "PrintCards" and "CheckCemetery" page through the whole collection on the album's card slots during the start,
    // capturing each page into a folder of the user's documents or desktop: the screen at each capture.
    static List<string> CapturedPages(string scene, string userFolder)
    {
        var pages = new List<string>();
        // Called for every log line; only lines starting with the capture prefix record a page,
        // and everything else is ignored.
        Application.LogCallback capture = (text, trace, type) =>
        {
            if (!text.StartsWith("CaptureScreenshot "))
                return;
            var screen = new StringWriter();
            // A fresh Runner prints the current screen into a StringWriter, so each entry is the
            // log text followed by the screen at that moment.
            new Runner(screen).Execute("screen");
            pages.Add(text + "\n" + screen);
        };
        // Subscribed before the game starts, because the paging and captures happen while the
        // scene is starting.
        Application.logMessageReceived += capture;
        try
        {
            InTemporaryHome(userFolder, userPath =>
            {
                // The using block ends the game before the folder and the captured pages are
                // checked.
                using (new Game(scene: scene))
                    Assert.Empty(Engine.Errors);
                // The expected folder name is built from today's date as yy-MM-dd followed by the
                // fixed title, both under the user folder.
                string folder = Path.Combine(userPath, DateTime.Now.ToString("yy-MM-dd") + " Drakendor Cards");
                Assert.True(Directory.Exists(folder));
                Assert.Equal(3, pages.Count);  // the 21 cards of AllCards, 8 a page
                for (int i = 0; i < pages.Count; i++)
                    Assert.StartsWith("CaptureScreenshot " + folder + "/page" + (i + 1) + ".png", pages[i]);
            });
        }
        finally
        {
            Application.logMessageReceived -= capture;
        }
        return pages;
    }

    [Fact]
    public void PrintCardsCapturesEachPageOfTheCollection()
    {
        List<string> pages = CapturedPages("PrintCards", "Documents");
        // 21 cards at 8 a page split 8, 8 and 5: page 2 ends at slot 7, and page 3 fills slots 0
        // to 4, leaving albumCard5 absent.
        Assert.Contains("PrintManager/albumCard0/nameText: Village Militia", pages[0]);
        Assert.Contains("PrintManager/albumCard7/nameText: War Cry", pages[1]);
        Assert.Contains("PrintManager/albumCard4/nameText: Orc Berserker", pages[2]);
        Assert.DoesNotContain("albumCard5", pages[2]);
    }

    [Fact]
    public void CheckCemeteryCapturesEachPageOfTheCollection()
    {
        List<string> pages = CapturedPages("CheckCemetery", "Desktop");
        Assert.Contains("CheckCemeteryManager/albumCard0/nameText: Village Militia", pages[0]);
        // The third page starts with the 17th card; both scenes page through the same collection
        // in the same order, as their first pages match.
        Assert.Contains("CheckCemeteryManager/albumCard0/nameText: Orc Grunt", pages[2]);
    }

    [Fact]
    public void CreateFillRenameAndSaveADeck()
    {
        using (Game game = AtCardsMenu())
        {
            // Deck button 1 opens the empty second slot; albumCard0 once and albumCard2 twice go
            // into the deck, then the list row is dragged.
            game.Do("send CardsMenuManager/deckListManager ClickDeckSelectButton 1",
                "drag CardsMenuManager/albumCard0 6 0", "drag CardsMenuManager/albumCard2 6 0", "drag CardsMenuManager/albumCard2 6 0",
                "drag " + List + " 0 0",
                "click CardsMenuManager/cardListHolder/deckFullViewButton", "type CardsMenuManager/cardListHolder/deckNameInputField Forest Raid",
                "send CardsMenuManager ClickDoneEditing");
            // The two minions counted are what remains after the row drag; the name comes from the
            // field of the full deck view.
            string screen = game.Screen();
            Assert.Contains("deckSlot1/deckNameText: Forest Raid", screen);
            Assert.Contains("deckInfoMgr/minionCounter: 2 minions", screen);
            // Done Editing saves the deck twice: in the local PlayerDecks file and in the account
            // state file.
            Assert.Contains("\"deckName\":\"Forest Raid\"", Saved(game, "PlayerDecks"));
            Assert.Contains("Forest Raid", Saved(game, "playfab-standin"));
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void ChooseTheDeckToBattleWithAndDeleteADeck()
    {
        using (Game game = AtCardsMenu())
        {
            // A deck is built and saved in slot 1, then slot 0 is selected, which makes the
            // starter deck the one used in battle.
            game.Do("send CardsMenuManager/deckListManager ClickDeckSelectButton 1", "drag CardsMenuManager/albumCard0 6 0",
                "send CardsMenuManager ClickDoneEditing", "send CardsMenuManager/deckListManager ClickDeckSelectButton 0");
            Assert.Equal("Elves Starter", PlayerData().currentPlayerDeck.deckName);
            Assert.DoesNotContain("updateCurrentCharacterDeck error", game.Output.ToString());  // at the start too, before the deck's upload
            // lastUsedDeck records the index of the selected slot, 0 here.
            Assert.Contains("\"lastUsedDeck\":0", Saved(game, "PlayerDecks"));
            // The deck is held before deletion so its id can be sought in the account file
            // afterwards.
            CardDeck deleted = PlayerData().customDecks[1];
            Assert.Contains(deleted.deckId, Saved(game, "playfab-standin"));
            game.Do("send CardsMenuManager/deckListManager ClickDeckSelectButton 1", "click CardsMenuManager/cardListHolder/deckFullViewButton",
                "click CardsMenuManager/cardListHolder/deckInfoMgr/deleteDeckButton");
            // Deleting frees the slot, which then shows its empty label; the current battle deck
            // stays the starter deck.
            Assert.Contains("deckSlot1/deckNameText: New deck", game.Screen());
            Assert.DoesNotContain(deleted.deckId, Saved(game, "playfab-standin"));
            Assert.Single(PlayerData().customDecks);
            Assert.Equal("Elves Starter", PlayerData().currentPlayerDeck.deckName);
            Assert.Empty(Engine.Errors);
            // A second delete on the freed slot leaves the count of custom decks at one.
            game.Do("click CardsMenuManager/cardListHolder/deckInfoMgr/deleteDeckButton");
            Assert.Single(PlayerData().customDecks);
        }
    }

    [Fact]
    public void DeckSizeCopiesAndOwnershipHold()
    {
        using (Game game = AtCardsMenu())
        {
            var owned = PlayerData().ownedCardsCollection.ownedCards;
            // Owned copies are changed in memory before editing: one trait card, three scouts, and
            // no volley at all.
            owned.Find(c => c.cardScript.uniqueId == "trait_elves").numberOfCopies = 1;
            owned.Find(c => c.cardScript.uniqueId == "e_scout").numberOfCopies = 3;
            owned.Find(c => c.cardScript.uniqueId == "e_volley").numberOfCopies = 0;
            game.Do("send CardsMenuManager ClickEditDeck", "drag CardsMenuManager/albumCard0 6 0");
            // The starter deck already holds 30 cards, and dragging the trait card into it leaves
            // the count at 30.
            Assert.Equal(30, PlayerData().currentPlayerDeck.CardCount());
            // In the new deck, the trait card goes in once and the scout three times, then the
            // see-all button also lists unowned cards.
            game.Do("send CardsMenuManager ClickDoneEditing", "send CardsMenuManager/deckListManager ClickDeckSelectButton 1",
                "drag CardsMenuManager/albumCard0 6 0", "drag CardsMenuManager/albumCard1 6 0", "drag CardsMenuManager/albumCard1 6 0",
                "drag CardsMenuManager/albumCard1 6 0", "click CardsMenuManager/seeAllCardsButton");
            Assert.Contains("albumCard2/nameText: Arrow Volley", game.Screen()); // not owned
            game.Do("drag CardsMenuManager/albumCard2 6 0", "drag " + List + " 6 0");
            CardDeck deck = PlayerData().customDecks[1];
            // After the unowned volley and the list row are dragged too, the deck holds two scouts
            // and the trait card; sorting the ids makes the comparison independent of order.
            Assert.Equal(new[] { "e_scout", "e_scout", "trait_elves" }, deck.cardLibrary.Select(c => c.uniqueId).OrderBy(id => id));
            Assert.Contains("albumCard1/inDeckText: 2", game.Screen());
        }
    }

    const string Events = "GameMenuManager/eventsPopup";
    /// <summary>
    /// Reads the server record of the account that is logged in now, so it has to be called after
    /// registration.
    /// </summary>
    static PlayFabStandIn.Account Account { get { return PlayFabStandIn.Find(PlayFabStandIn.LoggedInPlayFabId); } }
    /// <summary>
    /// Entrance buys the event with gems, closes the purchase confirmation, waits for it to settle,
    /// then plays the first stage.
    /// </summary>
    static readonly string[] Entrance = { "send " + Events + " ClickStartEventWithGems", "send " + Events + "/purchaseConfirmationPopup ClosePopup", "wait 4",
        "send " + Events + " ClickPlay", "wait 2" };
    /// <summary>
    /// Forfeit keeps the mulligan, opens the settings with Escape, exits the battle, waits for the
    /// result screen and leaves it with Escape.
    /// </summary>
    static readonly string[] Forfeit = { "send BattleManager ClickMulliganDone", "wait 10", "key Escape", "send BattleManager ClickExitBattle", "wait 15", "key Escape", "wait 3" };

    // A registered player enters the sealed arena (the event in the City, once the orc pact there is collected),
    // pays its entrance and plays its first stage: the ClosedDeckMenu, to choose a deck. Extra gems given first.
    static Game AtSealedArena(int extraGems = 0)
    {
        Game game = AtMainMenu();
        // The extra gems go both into the account currency and into the local count, so that the
        // server and the client agree.
        PlayFabStandIn.AddCurrency(Account, "C1", extraGems);
        PlayerData().playerGems += extraGems;
        // Registers, then plays and collects the first event of the City slot; after the hero
        // choice, the same slot offers the Sealed Arena.
        game.Do("click GameMenuManager/registerButton", "type GameMenuManager/registerPopup/inputFieldPassword secret123",
            "type GameMenuManager/registerPopup/inputFieldEmail tina@example.com", "click GameMenuManager/registerPopup/okButton", "wait 2",
            "send GameMenuManager ClickDungeons", "send " + Events + "/slotCity ClickDungeonItem 0", "send " + Events + " ClickStartEventWithGems", "wait 4",
            "send " + Events + " ClickPlay", "wait 3", "send " + Events + " ClickFinishCollectPrize", "send GameMenuManager ClickCloseEventsPopup", "wait 3",
            "send GameMenuManager/chooseHeroManager ClickChosenHero", "wait 2",
            "send GameMenuManager ClickDungeons", "send " + Events + "/slotCity ClickDungeonItem 0");
        Assert.Contains(Events + "/dungeonTitleText: Sealed Arena", game.Screen());
        game.Do(Entrance);
        Assert.Equal("ClosedDeckMenu", game.Scene);
        return game;
    }

    [Fact]
    public void PickASealedDeckAndPlayIt()
    {
        using (Game game = AtSealedArena())
        {
            // Without extra gems, 10 are left after the entrance is paid.
            Assert.Contains("gemCounterText: 10", game.Screen());
            game.Do("click ClosedDeckManager/closedDeck2");
            // The deck under closedDeck2 is the second one offered, index 1; the chosen deck is
            // checked against this name after the battle starts.
            string offered = PlayerData().GetClosedDecksToChooseFrom()[1].deckName;
            Assert.Contains("listHolder/listTransform/cardListItemPrefab(Clone)/cardNameText", game.Screen());
            game.Do("click ClosedDeckManager/seeDeckButton");
            Assert.Contains("listHolder/deckInfoMgr/minionCounter: 30 minions", game.Screen());
            game.Do("click ClosedDeckManager/chooseDeckButton", "wait 10");
            Assert.Equal("Battle", game.Scene);
            Assert.Contains("BattleManager/mulliganText", game.Screen());
            Assert.Equal(offered, PlayerData().GetPlayerClosedDeck().deckName);
            // The chosen deck is kept in the read-only data as a JSON array holding its name; the
            // running event goes in the writable data.
            Assert.Equal("[\"" + offered + "\"]", PlayFabStandIn.GetRecord(Account.ReadOnlyData, "currentClosedDeck"));
            Assert.Equal("arena_sealed", PlayFabStandIn.GetRecord(Account.Data, "CurrentPlayingEvent"));
            Assert.Empty(Engine.Errors);
            game.Do(Forfeit);
            Assert.Equal("GameMenu", game.Scene);
            // One forfeit uses one attempt, leaving 2; the third defeat ends the run.
            Assert.Contains(Events + "/attemptsLeftText: 2", game.Screen());
            game.Do("send " + Events + " ClickPlay", "wait 10"); // the next stage: ClickPlayClosedDeck, with the chosen deck
            Assert.Contains("playerManager/cardPrefab(Clone)/placeholderArt: " + PlayerData().GetPlayerClosedDeck().deckHero.cardName, game.Screen());
            Assert.Contains("BattleManager/mulliganText", game.Screen());
            Assert.Empty(Engine.Errors);
            // Three defeats end the run: its collect shows the arena's prize for 0 wins and pays it; the next entrance offers decks again.
            game.Do(Forfeit).Do("send " + Events + " ClickPlay", "wait 10").Do(Forfeit).Do("send " + Events + " ClickPlay", "wait 5");
            Assert.Contains("tournamentResultPopup/rankLabel: Victories: 0", game.Screen());
            // Gold is read before collecting, so the 50 checked afterwards is the prize for 0
            // victories.
            int gold = PlayerData().playerGold;
            game.Do("send GameMenuManager/tournamentResultPopup CollectTournamentReward", "wait 3").Do(Entrance);
            Assert.Equal(gold + 50, PlayerData().playerGold);
            Assert.Equal("ClosedDeckMenu", game.Scene);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void RefreshingTheOfferedDecksAsksFirstAndPaysItsGems()
    {
        // The 40 extra gems sit on top of the 10 left after the entrance, giving 50 when the
        // refresh starts.
        using (Game game = AtSealedArena(40))
        {
            var offered = PlayerData().GetClosedDecksToChooseFrom().Select(d => d.deckName).ToList();
            game.Do("send ClosedDeckManager ClickRefresh");
            Assert.Contains("confirmRefreshDecksPopup/messageText: Get a new choice of decks?", game.Screen());
            game.Do("send ClosedDeckManager/confirmRefreshDecksPopup OnOkClick");
            // The confirmed refresh takes all 50 gems on screen, and the server balance drops to 0
            // as well.
            Assert.Contains("gemCounterText: 0", game.Screen());
            // None of the newly offered deck names repeats one from the first offer.
            Assert.Empty(PlayerData().GetClosedDecksToChooseFrom().Select(d => d.deckName).Intersect(offered));
            Assert.Equal(0, PlayFabStandIn.Balance(Account, "C1"));
            game.Do("send ClosedDeckManager ClickRefresh", "send ClosedDeckManager/confirmRefreshDecksPopup OnOkClick");
            // With no gems left, the second confirmed refresh is refused, and the log reports the
            // available amount of 0.
            Assert.Contains("only 0 available", game.Output.ToString());
            Assert.Empty(Engine.Errors);
        }
    }

    // The deck maker, on the save of a player past the tutorial (the player's own deck): the custom enemy deck is made,
    // saved, loaded after a new start and played by the AI offline, with no opponent search; the result leads back.
    [Fact]
    public void DeckCreationMakesSavesLoadsAndPlaysADeck()
    {
        string folder;
        // Only the folder of a new player's save is kept; the deck maker is then started on that
        // folder.
        using (Game player = Game.NewPlayerAtMainMenu())
            folder = player.Folder;
        using (var game = new Game(folder, scene: "DeckCreation"))
        {
            // This scene starts without AtMainMenu, so the start's errors are cleared here.
            Engine.Errors.Clear();
            const string Item = "click MenuDeckCreation/cardListContainer/cardListItemPrefab(Clone)";
            // Bandits gets an orc warlord, three Orc Raiders, 25 life, 2 attack and an ability;
            // Spare is created after it, and both are saved.
            game.Do("wait 1", "type MenuDeckCreation/newDeckInputField Bandits", "send MenuDeckCreation CreateDeck",
                "type MenuDeckCreation/armyFilter Orcs", Item + "[Grukk, Orc Chief]", "send MenuDeckCreation SetHero", Item + "[Orc Raider]",
                "send MenuDeckCreation AddCardToDeck", "send MenuDeckCreation AddCardToDeck", "send MenuDeckCreation AddCardToDeck",
                "type MenuDeckCreation/heroLifeField 25", "type MenuDeckCreation/heroAttackField 2",
                "type MenuDeckCreation/abilities Deal 1 damage to every enemy.", "type MenuDeckCreation/newDeckInputField Spare",
                "send MenuDeckCreation CreateDeck", "send MenuDeckCreation SaveDecks");
            Assert.Contains("\"deckName\":\"Bandits\"", File.ReadAllText(Path.Combine(game.Folder, "customDecks.json")));
        }
        using (var game = new Game(folder, scene: "DeckCreation"))
        {
            // Spare is selected, then Bandits, whose saved values must fill the fields after a new
            // start.
            game.Do("wait 1", "type MenuDeckCreation/existingDecks Spare", "type MenuDeckCreation/existingDecks Bandits");
            string screen = game.Screen();
            Assert.Contains("deckItemPrefab(Clone)/cardQuantity: x 3", screen);
            Assert.Contains("heroLifeField: 25", screen);
            Assert.Contains("abilities/m_CaptionText: Deal 1 damage to every enemy.", screen);
            Assert.Contains("renameDeckInputField: Bandits", screen);
            Assert.Empty(Engine.Errors);
            game.Do("send MenuDeckCreation PlayCurrentDeck", "wait 10");
            // Playing stores the deck under the fixed creation index, and the battle then uses it
            // as the enemy's deck.
            Assert.Equal("Bandits", PlayerData().customCreationDecks.deckCollection[GameStaticData.customDeckCreationDeckIndex].deckName);
            screen = game.Screen();
            Assert.Contains("enemyManager/cardPrefab(Clone)/healthText: 25", screen);
            Assert.Contains("enemyManager/cardPrefab(Clone)/attackText: 2", screen);
            Assert.Contains("mulliganText: Choose the cards you want to replace.", screen);
            var battle = GameObject.Find("BattleManager").GetComponent<BattleManager>();
            // The warlord's single active ability is the orc warlord's own, not the text typed
            // into the abilities field.
            Assert.Equal("hero_orcs", battle.enemyRawBattleData.deckWarlord.name.Replace("(Clone)", ""));
            Assert.Equal("War Drums", battle.enemyRawBattleData.deckWarlord.activeAbilities.Single().abilityName);
            game.Do("send BattleManager ClickMulliganDone");
            // The player only ends turns, up to 40 of them, so the AI with the custom deck plays
            // until the battle is over.
            for (int turn = 0; turn < 40 && !battle.battleFinishedFlag; turn++)
                game.Do("wait 10", "send clockManager EndTurnClick");
            Assert.Contains("enemyMinionManager/cardPrefab(Clone)/nameText: Orc Raider", game.Screen());
            game.Do("wait 15");
            Assert.Contains("enemyPrebattle/statusText: Defeat", game.Screen());
            // Clicking the result text leads back to the deck maker with Bandits still loaded.
            game.Do("click BattleManager/enemyPrebattle/statusText");
            Assert.Equal("DeckCreation", game.Scene);
            Assert.Contains("renameDeckInputField: Bandits", game.Screen());
            Assert.Empty(Engine.Errors);
            // deleting the deck last in the list loads the one left
            game.Do("type MenuDeckCreation/existingDecks Spare", "send MenuDeckCreation DeleteCurrentDeck");
            // Deleting Spare, last in the list, leaves Bandits loaded.
            Assert.Contains("renameDeckInputField: Bandits", game.Screen());
            Assert.Empty(Engine.Errors);
        }
    }

    // The card texts for translation, written in the documents folder of a HOME that has one: a line for each card.
    [Fact]
    public void CardTextsWritesALineForEachCard()
    {
        // The texts are written under the temporary home's documents folder, which is created
        // before the scene starts.
        InTemporaryHome("Documents", documents =>
        {
            using (var game = new Game(scene: "CardTexts").Do("wait 5"))
            {
                string day = DateTime.Now.ToString("yy-MM-dd");
                // Both the folder and the file are named with today's date as yy-MM-dd.
                string[] lines = File.ReadAllLines(Path.Combine(documents, day + " Drakendor Card Texts", "CardsTexts-" + day + ".txt"));
                // Each card line is id, name, name, separated by semicolons.
                foreach (RawCardScript card in StandInAssets.Get<CardsCollection>("AllCards").cardLibrary)
                    Assert.Contains(card.uniqueId + ";" + card.cardName + ";" + card.cardName, lines);
                Assert.Contains("n_militia;Guards the village.;Guards the village.", lines);
                // Ability names get lines too, keyed by a path built from the ability's name and
                // the warlord's id.
                Assert.Contains("/Ability_Namehero_elves-0;Thorn Shot;Thorn Shot", lines);
                Assert.Empty(Engine.Errors);
            }
        });
    }
}
