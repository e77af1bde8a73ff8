using System;
using System.Linq;
using UnityEngine;
using Xunit;

// A battle against the AI: from the main menu to the result, the player's moves, the AI's turn, and the rules beneath.
public class BattleTests
{
    // A new player at the main menu who closes the name popup, or chooses a name and registers (ranked asks for it).
    static Game AtMainMenu(bool registered = false)
    {
        var game = Game.NewPlayerAtMainMenu();
        if (registered)
            game.Do("type GameMenuManager/chooseNamePopup/inputFieldUsername Tester", "click GameMenuManager/chooseNamePopup/okButton",
                "click GameMenuManager/registerButton", "type GameMenuManager/registerPopup/inputFieldPassword secret123",
                "type GameMenuManager/registerPopup/inputFieldEmail tester@example.com", "click GameMenuManager/registerPopup/okButton");
        else
            game.Do("send GameMenuManager ClickCloseNamePopup");
        Engine.Errors.Clear();
        return game;
    }

    static BattleManager Battle { get { return GameObject.Find("BattleManager").GetComponent<BattleManager>(); } }

    // Practice from the main menu: no opponent turns up, so the bot plays; the player replaces one card at the mulligan.
    static Game AtFirstTurn(int seed)
    {
        var game = AtMainMenu();
        UnityEngine.Random.InitState(seed);
        game.Do("send GameMenuManager ClickPlayPractice", "wait 2", "send BattleManager SetupPracticeBattleRoom");
        for (int i = 0; i < 100 && Runner.FindObject("BattleManager/mulliganText") == null; i++)
            game.Do("wait 0.5");
        Assert.Contains("mulliganText: Choose the cards you want to replace.", game.Screen());
        game.Do("click playerHand/cardPrefab(Clone)", "send BattleManager ClickMulliganDone");
        UntilPlayerTurn(game);
        return game;
    }

    static void UntilPlayerTurn(Game game)
    {
        for (int i = 0; i < 200 && Engine.Errors.Count == 0 && game.Scene == "Battle" && !Battle.battleFinishedFlag && !(Battle.IsPlayerTurn() && Battle.allowPlayerActionsFlag); i++)
            game.Do("wait 0.5");
    }

    static CardScript[] Cards(string side)
    {
        return Runner.AllActive().Where(t => Runner.Path(t).StartsWith("BattleManager/" + side + "/") && t.GetComponent<CardScript>() != null)
            .Select(t => t.GetComponent<CardScript>()).ToArray();
    }

    static string Shown(string path)
    {
        return string.Join(" | ", Runner.ShownTexts(Runner.FindObject(path)));
    }

    // A turn as a player plays it: the minions that the mana pays for onto the board, spells and the warlord's ability
    // at the enemy warlord, then every minion at the enemy warlord (or, when a bodyguard stands in the way, at a minion).
    static void PlayTurn(Game game)
    {
        Func<int> mana = () => int.Parse(Shown("BattleManager/playerManager/manaManager/manaText"));
        const string enemyWarlord = "enemyManager/cardPrefab(Clone)";
        foreach (CardScript card in Cards("playerHand").OrderByDescending(c => int.Parse(c.costText.text)))
        {
            if (Battle.battleFinishedFlag || int.Parse(card.costText.text) > mana())
                continue;
            string name = "playerHand/cardPrefab(Clone)[" + card.nameText.text + "]";
            if (card.cardType == CardTypeOptions.targetedSpell)
                game.Do("drag " + name + " onto " + enemyWarlord);
            else if (Cards("playerMinionManager").Length < 6)
                game.Do("drag " + name + " 0 -1.7");
        }
        if (mana() >= 2 && !Battle.battleFinishedFlag)
            game.Do("click playerManager/cardPrefab(Clone)", "drag activeSkillDesc onto " + enemyWarlord);
        foreach (CardScript minion in Cards("playerMinionManager"))
        {
            string name = "playerMinionManager/cardPrefab(Clone)[" + minion.placeholderArt.text + "]";
            if (!Battle.battleFinishedFlag)
                game.Do("drag " + name + " onto " + enemyWarlord);
            CardScript guard = Cards("enemyMinionManager").FirstOrDefault(c => c.currentBodyguard);
            if (guard != null && minion.attacksThisTurn == 0 && !Battle.battleFinishedFlag)
                game.Do("drag " + name + " onto enemyMinionManager/cardPrefab(Clone)[" + guard.placeholderArt.text + "]");
        }
        if (!Battle.battleFinishedFlag)
            game.Do("send clockManager EndTurnClick");
        UntilPlayerTurn(game);
    }

    [Fact]
    public void PracticeMatchFromTheMainMenuToVictoryAndBack()
    {
        using (var game = AtFirstTurn(4))
        {
            for (int turn = 0; turn < 40 && !Battle.battleFinishedFlag && Engine.Errors.Count == 0; turn++)
                PlayTurn(game);
            game.Do("wait 15");
            Assert.Contains("enemyPrebattle/statusText: Victory!", game.Screen());
            Assert.Contains("\"practiceMatchesPlayed\":1,\"practiceMatchesWon\":1", game.Output.ToString());
            Assert.Empty(Engine.Errors);
            game.Do("key Escape");
            Assert.Equal("GameMenu", game.Scene);
            Assert.Contains("questProgressSlot1/progressText: 1 / 3", game.Screen());  // the practice quest's progress
            Assert.Empty(Engine.Errors);
        }
    
    }

    // Ranked from the main menu: no opponent, so the ranked bot; the mulligan kept, up to the player's first turn.
    static void RankedFirstTurn(Game game)
    {
        game.Do("send GameMenuManager ClickPlayRanked");
        for (int i = 0; i < 100 && Runner.FindObject("BattleManager/mulliganText") == null; i++)
            game.Do("wait 0.5");
        game.Do("send BattleManager ClickMulliganDone");
        UntilPlayerTurn(game);
    }

    // Escape and the settings' exit forfeit the ranked match.
    static void RankedForfeit(Game game)
    {
        RankedFirstTurn(game);
        game.Do("key Escape");
        Assert.NotNull(Runner.FindObject("BattleManager/settingsPopup"));
        game.Do("click BattleManager/settingsPopup/settingsNormalButtons/exitButton", "wait 15");
    }

    // A second defeat adds its XP to the warlord's (level 2 in the skills menu); the profile's max rating is the start's.
    [Fact]
    public void RankedForfeitWithEscapeIsADefeatWithItsRatingAndXp()
    {
        string folder;
        using (var game = AtMainMenu(true))
        {
            folder = game.Folder;
            RankedForfeit(game);
            string result = game.Screen();
            Assert.Contains("enemyPrebattle/statusText: Defeat", result);
            Assert.Contains("xpGainedText: +70 XP", result);
            Assert.Contains("playerPreBattleRatingDif: -25", result);
            Assert.Contains("enemyPrebattle/playerRank/rankText: 975", result);
            Assert.Empty(Engine.Errors);
            game.Do("key Escape");
            Assert.Equal("GameMenu", game.Scene);
            RankedForfeit(game);
            game.Do("key Escape", "wait 5", "send GameMenuManager ClickHeroSkills", "wait 2");
            Assert.Contains("heroSkillsManager/levelText: 2\n", game.Screen());
        }
        using (var game = new Game(folder))
            Assert.Contains("maxRatingText: Max rating: 1000", game.Do("wait 3", "send GameMenuManager ClickFriends").Screen());
    }

    // A ranked win one step short of silver (the server's saved rating, 1180): the result shows the victory, the rating
    // and the gems gained, the new rating, the XP and level; back in the main menu the rank-up popup and the new values.
    [Fact]
    public void RankedVictoryRaisesTheRatingAndShowsTheRankUp()
    {
        string folder;
        using (var game = AtMainMenu(true)) folder = game.Folder;
        string state = System.IO.Path.Combine(folder, PlayFab.PlayFabStandIn.StateFileName);
        System.IO.File.WriteAllText(state, System.IO.File.ReadAllText(state).Replace("\"RatingA\": 1000", "\"RatingA\": 1180"));
        using (var game = new Game(folder))
        {
            Assert.Equal("GameMenu", game.Scene);
            UnityEngine.Random.InitState(4);
            RankedFirstTurn(game);
            for (int turn = 0; turn < 40 && !Battle.battleFinishedFlag && Engine.Errors.Count == 0; turn++)
                PlayTurn(game);
            game.Do("wait 15");
            string result = game.Screen();
            Assert.Contains("enemyPrebattle/statusText: Victory!", result);
            Assert.Contains("playerPreBattleRatingDif: +25", result);
            Assert.Contains("playerPreBattleGemsRewardValue: +10", result);
            Assert.Contains("enemyPrebattle/playerRank/rankText: 1205", result);
            Assert.Contains("enemyPrebattle/levelText: 2", result);
            Assert.Contains("enemyPrebattle/xpGainedText: +140 XP", result);
            float bar = Runner.FindObject("BattleManager/enemyPrebattle/levelBar").transform.localScale.x;
            Assert.True(bar > 0 && bar < 1, "level bar " + bar);
            Assert.Empty(Engine.Errors);
            game.Do("key Escape", "wait 5");
            Assert.Equal("GameMenu", game.Scene);
            string menu = game.Screen();
            Assert.Contains("rankUpPopup/divisionText: New division: Silver", menu);
            Assert.Contains("rankUpPopup/currentRank: 1205", menu);
            Assert.Contains("rankDisplay/rankText: 1205", menu);
            Assert.Contains("gemCounterText: 30", menu);
            Assert.Empty(Engine.Errors);
        }
    }

    static string Health(string side) { return Shown("BattleManager/" + side + "/cardPrefab(Clone)/healthText"); }
    static string Mana() { return Shown("BattleManager/playerManager/manaManager/manaText"); }
    static string HandNames() { return string.Join(",", Cards("playerHand").Select(c => c.nameText.text)); }

    [Fact]
    public void TurnsOfMovesDrawManaAndTheAiTurn()
    {
        using (var game = AtFirstTurn(4))
        {
            // Turn 1: one mana; a card too dear stays in hand, a minion dragged onto the board takes the mana.
            Assert.Equal("1", Mana());
            Assert.Equal("Elf Scout,Stag Rider,Ogre Brute,Grey Wolf", HandNames());
            game.Do("drag playerHand/cardPrefab(Clone)[Ogre Brute] 0 -1.7");
            Assert.Contains("Ogre Brute", HandNames());
            Assert.Equal("1", Mana());
            game.Do("drag playerHand/cardPrefab(Clone)[Elf Scout] 0 -1.7");
            Assert.Equal("Elf Scout", Shown("BattleManager/playerMinionManager/cardPrefab(Clone)/placeholderArt"));
            Assert.Equal("0", Mana());
            // The AI's turn: it plays its minion; then the player draws and has two mana.
            game.Do("send clockManager EndTurnClick");
            UntilPlayerTurn(game);
            Assert.Equal("Squire", Shown("BattleManager/enemyMinionManager/cardPrefab(Clone)/placeholderArt"));
            Assert.Equal("Stag Rider,Ogre Brute,Grey Wolf,Arrow Volley", HandNames());
            Assert.Equal("2", Mana());
            // A spell dragged onto the enemy warlord: three damage.
            game.Do("drag playerHand/cardPrefab(Clone)[Arrow Volley] onto enemyManager/cardPrefab(Clone)");
            Assert.Equal("27", Health("enemyManager"));
            Assert.Equal("0", Mana());
            game.Do("send clockManager EndTurnClick");
            UntilPlayerTurn(game);
            // The warlord's ability (two mana) from its skill box dragged onto the enemy warlord: one damage.
            Assert.Equal("3", Mana());
            game.Do("click playerManager/cardPrefab(Clone)", "drag activeSkillDesc onto enemyManager/cardPrefab(Clone)");
            Assert.Equal("26", Health("enemyManager"));
            Assert.Equal("1", Mana());
            Assert.Empty(Engine.Errors);
        }
    }

    static CardScript OnBoard(string side, string name)
    {
        return Cards(side).First(c => c.placeholderArt.text == name);
    }

    // Units summoned by the game's own summon action (as a card's ability summons them), for the player and the enemy.
    static void Summon(Game game, bool isPlayer, params string[] cards)
    {
        foreach (string card in cards)
            Battle.AddSummonUnit(StandInAssets.Get<RawCardScript>(card), isPlayer, Battle.globalVars.instantPriority);
        game.Do("wait 3");
    }

    [Fact]
    public void AttackRulesDamageAndDeath()
    {
        using (var game = AtFirstTurn(4))
        {
            Summon(game, true, "n_wolf", "n_griffon", "n_archer");
            Summon(game, false, "n_guard", "e_warden", "n_dragon");
            BattleManager bm = Battle;
            CardScript wolf = OnBoard("playerMinionManager", "Grey Wolf"), griffon = OnBoard("playerMinionManager", "Griffon");
            CardScript guard = OnBoard("enemyMinionManager", "Town Guard"), warden = OnBoard("enemyMinionManager", "Grove Warden");
            CardScript dragon = OnBoard("enemyMinionManager", "Young Dragon"), enemyWarlord = bm.GetHero(false);
            // A blocker must be attacked first, unless the attacker flies; a bodyguard shields the warlord; fear keeps the weaker away.
            Assert.True(bm.IsValidAttackTarget(wolf, warden, false));
            Assert.False(bm.IsValidAttackTarget(wolf, guard, false));
            Assert.True(bm.IsValidAttackTarget(griffon, guard, false));
            Assert.False(bm.IsValidAttackTarget(griffon, enemyWarlord, false));
            Assert.False(bm.IsValidAttackTarget(griffon, dragon, false));
            // A unit summoned this turn can't attack yet, unless it has haste: the wolf attacks, both take the other's
            // attack; the wolf (2/2) dies, the warden (2/5) is left with 3.
            game.Do("drag playerMinionManager/cardPrefab(Clone)[Griffon] onto enemyMinionManager/cardPrefab(Clone)[Town Guard]");
            Assert.Equal("4", guard.healthText.text);
            game.Do("drag playerMinionManager/cardPrefab(Clone)[Grey Wolf] onto enemyMinionManager/cardPrefab(Clone)[Grove Warden]", "wait 2");
            Assert.Equal("3", warden.healthText.text);
            Assert.DoesNotContain(Cards("playerMinionManager"), c => c.placeholderArt.text == "Grey Wolf");
            // Next turn: a ranged unit takes no damage back.
            game.Do("send clockManager EndTurnClick");
            UntilPlayerTurn(game);
            game.Do("drag playerMinionManager/cardPrefab(Clone)[Hill Archer] onto enemyMinionManager/cardPrefab(Clone)[Grove Warden]", "wait 2");
            Assert.Equal("1", warden.healthText.text);
            Assert.Equal("3", OnBoard("playerMinionManager", "Hill Archer").healthText.text);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void FatigueWhenTheDeckIsEmptyAndTheClockEndsTheTurn()
    {
        using (var game = AtFirstTurn(4))
        {
            for (int i = 0; i < 26; i++)
                Battle.AddDrawCard(true, Battle.globalVars.instantPriority);
            game.Do("wait 40");
            Assert.DoesNotContain("empty deck", game.Output.ToString());
            Assert.Equal("30", Health("playerManager"));
            // Two draws from the empty deck: fatigue of one, then two.
            for (int i = 0; i < 2; i++)
                Battle.AddDrawCard(true, Battle.globalVars.instantPriority);
            game.Do("wait 8");
            Assert.Equal("27", Health("playerManager"));
            // Left alone, the turn's clock counts down its last seconds and ends the turn.
            for (int i = 0; i < 70 && Runner.FindObject("BattleManager/clockManager/clockText") == null; i++)
                game.Do("wait 1");
            Assert.Matches("^(10|[1-9])$", Shown("BattleManager/clockManager/clockText"));
            Assert.True(Battle.IsPlayerTurn());
            game.Do("wait 11");
            Assert.False(Battle.IsPlayerTurn());
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void ManaRefillsAndGrowsEachTurnUpToTen()
    {
        using (var game = AtFirstTurn(4))
        {
            game.Do("drag playerHand/cardPrefab(Clone)[Elf Scout] 0 -1.7");
            Assert.Equal("0", Mana());
            Battle.playerManager.ResetMana(9);
            game.Do("send clockManager EndTurnClick");
            UntilPlayerTurn(game);
            Assert.Equal("10", Mana());
            game.Do("drag playerHand/cardPrefab(Clone)[Ogre Brute] 0 -1.7", "send clockManager EndTurnClick");
            UntilPlayerTurn(game);
            Assert.Equal("10", Mana());
            Assert.Empty(Engine.Errors);
        }
    }
}
