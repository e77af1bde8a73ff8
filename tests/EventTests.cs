/*
 * Drives the events popup end to end through the Game harness. Each test starts a named new player
 * at the main menu and enters an event by its map location with Enter. It then sends menu and
 * battle messages and checks the printed screen together with the player's stored progress, which
 * Record reads by event id and StageStatus reads from the tracker sprites. Every test ends with
 * AssertEventCodeClean, which fails on any logged engine error thrown inside event, mine, skill,
 * warlord or tournament classes. Player, Record and StageStatus look objects up by global name, so
 * the tests depend on the harness running them one at a time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EventTests
{
    /// <summary>
    /// Path prefix of the events popup. Enter, StageStatus and most screen assertions build their
    /// object paths from it.
    /// </summary>
    const string Events = "GameMenuManager/eventsPopup";

    // A new player at the main menu, named.
    static Game AtMainMenu()
    {
        // Types a name into the choose-name popup and confirms it, so that popup is dealt with
        // before an event test opens the dungeons map. The two-second wait comes before the
        // caller's first command.
        return Game.NewPlayerAtMainMenu().Do("type GameMenuManager/chooseNamePopup/inputFieldUsername Evan", "click GameMenuManager/chooseNamePopup/okButton", "wait 2");
    }

    // No exception was thrown in the code of events, mines, skills, warlords or tournaments (the menu around them has its own).
    static void AssertEventCodeClean()
    {
        // Class names whose appearance in an error's first stack line counts as a failure in event
        // code. Errors raised in any other class, such as the surrounding menu, are ignored by
        // this check.
        string[] ours = { "MenuTimedEvents", "EventButtonSlot", "StageTracker", "StartDungeonButton", "MineManager", "MineSlot", "BasicMineDisplay",
            "SkillsManager", "SkillsMenuManager", "SkillSlot", "ChooseHeroManager", "TournamentResult", "TournamentRewardElement", "PlayFabCloudScript",
            "PayEventEntrance", "GrantEventStagePrize", "UpdateEventProgress", "RefreshTimedEvents", "StartDigMine", "CollectMineReward" };
        // Only the first line of each stack trace is tested, so an error counts only when it was
        // thrown directly inside one of these classes, not when one of them appears further down
        // the call chain. A null stack trace becomes an empty string and never matches.
        var ourErrors = Engine.Errors.Where(e => ours.Any(name => (e.StackTrace ?? "").Split('\n')[0].Contains(name))).Select(e => e.ToString()).ToList();
        // The failure message joins every matching error, one per line, so a failing test shows
        // what was thrown.
        Assert.True(ourErrors.Count == 0, string.Join("\n", ourErrors));
    }

    /// <summary>
    /// Looked up anew on each access, so after a scene reload it returns whatever object then
    /// carries that name.
    /// </summary>
    static PlayerDataManager Player { get { return GameObject.Find("PlayerDataManager").GetComponent<PlayerDataManager>(); } }

    /// <summary>
    /// Finds the available event whose main data has the given unique id and returns its per-player
    /// progress. The id must be among the player's listed events.
    /// </summary>
    static PlayerTimedEventData Record(string eventId) { return Player.availableEventsList.Find(e => e.eventMainData.UniqueId == eventId).eventPlayerData; }

    /// <summary>
    /// Reads the sprite name of one tracker slot; for example, StageStatus(1) reads stage1's
    /// stageStatusSprite. The tests compare the result with stageFinishedSprite and
    /// stageCurrentSprite.
    /// </summary>
    static string StageStatus(int slot) { return Runner.FindObject(Events + "/stageTracker/stage" + slot + "/stageStatusSprite").GetComponent<SpriteRenderer>().sprite.name; }

    // Opens the dungeons map, picks the event at that map location and pays its entrance.
    static Game Enter(Game game, string location)
    {
        // The three steps run in order: open the map, select the slot named "slot" plus the
        // location (for example slotMountains) with argument 0, then try to pay the entrance with
        // gems.
        game.Do("send GameMenuManager ClickDungeons", "send " + Events + "/slot" + location + " ClickDungeonItem 0",
            "send " + Events + " ClickStartEventWithGems");
        // A purchase confirmation popup may or may not be present after paying, so it is closed
        // only when found. The same helper therefore serves both cases before the four-second
        // wait.
        if (Runner.FindObject(Events + "/purchaseConfirmationPopup") != null)
            game.Do("send " + Events + "/purchaseConfirmationPopup ClosePopup");
        return game.Do("wait 4");
    }

    [Fact]
    public void DungeonsShowTimeLeftAndEnteringOnePaysItsEntranceAndStartsItsStageBattle()
    {
        using (var game = AtMainMenu())
        {
            game.Do("send GameMenuManager ClickDungeons");
            // The map is read before entering: the Mountains slot shows its time left, the Swamp
            // slot shows its required level, and no City slot appears at this point.
            string map = game.Screen();
            Assert.Contains(Events + "/dungeonTitleText: Orc Raiders", map);
            Assert.Contains(Events + "/slotMountains/timeLeftText: 999d left", map);
            Assert.Contains(Events + "/slotSwamp/blockLevelText: 3", map);
            Assert.DoesNotContain("slotCity", map);

            // Paying the entrance takes the gem counter from the 20 a new player holds down to 10.
            // The entered screen shows the first stage and a Play button.
            Enter(game, "Mountains");
            string entered = game.Screen();
            Assert.Contains("gemCounterText: 10", entered);
            Assert.Contains(Events + "/dungeonDifficultyText: The Guards", entered);
            Assert.Contains(Events + "/playDungeonButton/buttonText: Play", entered);
            Assert.Contains(Events + "/attemptsLeftText: 2", entered);
            // The Mountains slot belongs to the dungeon_dragon_lair record, so the attempt count
            // on screen is checked against the stored AttemptsLeft.
            Assert.Equal(2, Record("dungeon_dragon_lair").AttemptsLeft);

            // Play loads the Battle scene in Dungeon mode. The enemy deck is resolved from the
            // current stage's EnemyDeckID, which ties the battle to the stage data.
            game.Do("send " + Events + " ClickPlay", "wait 20");
            Assert.Equal("Battle", game.Scene);
            Assert.Contains("BattleManager/enemyManager/nameInBattle: Grukk, Orc Chief", game.Screen());
            Assert.Equal(PlayModes.Dungeon, GameMenuManager.playMode);
            Assert.Equal("deck_Practice_Orcs", Player.GetEnemyAIDeck(GameMenuManager.eventStageData.EnemyDeckID).name);
            AssertEventCodeClean();
        }
    }

    [Fact]
    public void EntranceIsRefusedUnderTheEventLevelOrWithoutTheGems()
    {
        using (var game = AtMainMenu())
        {
            // At warlord level 1, the Swamp event, which requires level 3, shows its lock text and
            // grants no attempts.
            Enter(game, "Swamp");
            Assert.Contains(Events + "/dungeonDescText: Unlocks at warlord level 3", game.Screen());
            Assert.Equal(0, Record("dungeon_swamp_witch").AttemptsLeft);

            // The popup is closed before ClickLevelUp raises the warlord's level (to 11, as the
            // skills test shows), and the Swamp event is then entered again.
            game.Do("send GameMenuManager ClickCloseEventsPopup", "wait 2", "send GameMenuManager ClickLevelUp");
            Enter(game, "Swamp");
            string screen = game.Screen();
            // Past the level lock, the price is 30 gems against the player's 20. The start button
            // is inactive, no attempt is granted and both the counter and playerGems stay at 20.
            Assert.Contains(Events + "/gemStartButton/priceText: 30", screen);
            Assert.True(Runner.FindObject(Events + "/gemStartButton").GetComponent<StartDungeonButton>().inactiveState);
            Assert.Equal(0, Record("dungeon_swamp_witch").AttemptsLeft);
            Assert.Contains("gemCounterText: 20", screen);
            Assert.Equal(20, Player.playerGems);
            AssertEventCodeClean();
        }
    }

    [Fact]
    public void StageBattleWonOrLostMovesTheTrackerAndAPrizeStageGrantsItsPrize()
    {
        using (var game = AtMainMenu())
        {
            // Lost: the player leaves the stage's battle; back on the map, one attempt less, the same stage.
            Enter(game, "Forest");
            // The test keeps this record and reads CurrentStage from it after later steps. This
            // relies on progress being written into the same object rather than into a
            // replacement.
            var record = Record("campaign_orc_raiders");
            // Leaving the battle counts as a loss. After exiting, clicking through the result and
            // waiting, the menu shows two attempts left while the stage stays at 0 (The Scouts).
            game.Do("send " + Events + " ClickPlay", "wait 20", "send BattleManager ClickExitBattle", "wait 20", "click BattleManager", "wait 10");
            Assert.Equal("GameMenu", game.Scene);
            string lost = game.Screen();
            Assert.Contains(Events + "/attemptsLeftText: 2", lost);
            Assert.Contains(Events + "/dungeonDifficultyText: The Scouts", lost);
            Assert.Equal(0, record.CurrentStage);

            // Won (the result that the battle saves): the next stage, a prize.

            Player.SaveMatchResult(MatchType.EventAI, 1f, null, BattleResult.BattleVictory, Player.globalVars, (ok, error, result) => { });
            // The win is not played but fed straight to SaveMatchResult as the battle would save
            // it: EventAI, score 1, victory. A one-second wait lets its callback run, after which
            // the stage is 1 and the hero holds 60 experience points.
            game.Do("wait 1");
            Assert.Equal(1, record.CurrentStage);
            Assert.Equal(60, Player.currentHero.expPoints);
            // The menu scene is reloaded so the events popup is rebuilt from the new progress.
            // Stage 1 is a prize stage, The Loot, whose button reads Collect, and the tracker
            // marks stage 0 finished and stage 1 current.
            UnityEngine.SceneManagement.SceneManager.LoadScene("GameMenu");
            game.Do("wait 6");
            string next = game.Screen();
            Assert.Contains(Events + "/dungeonDifficultyText: The Loot", next);
            Assert.Contains(Events + "/playDungeonButton/buttonText: Collect", next);
            Assert.Equal("stageFinishedSprite", StageStatus(0));
            Assert.Equal("stageCurrentSprite", StageStatus(1));

            // Gold is read before collecting so the prize can be checked as a difference: 50 more
            // gold, and the stage moves on to 2.
            int gold = Player.playerGold;
            game.Do("send " + Events + " ClickPlay", "wait 3");
            Assert.Equal(gold + 50, Player.playerGold);
            Assert.Equal(2, record.CurrentStage);
            Assert.DoesNotContain("updateEndTournament error", game.Output.ToString());  // the arena tournament, never entered, ends with no reward
            AssertEventCodeClean();
        }
    }

    [Fact]
    public void MineUnlockedByAnEventIsDugWaitedOnAndCollected()
    {
        using (var game = AtMainMenu())
        {
            // Entering the Mines event, playing it and collecting its prize adds exactly one mine
            // to the player's mines.
            Enter(game, "Mines");
            game.Do("send " + Events + " ClickPlay", "wait 3", "send " + Events + " ClickFinishCollectPrize", "send GameMenuManager ClickCloseEventsPopup", "wait 1");
            Assert.Single(Player.availableMines);

            // Before any dig, the new mine's timer reads 0m.
            Assert.Contains("GameMenuManager/mineManager/mine0/timeText: 0m", game.Screen());
            // With the network off, the dig request fails and the dig button stays. With the
            // network back on, the same DigMine call succeeds and a collect button is present.
            game.Do("send GameMenuManager/mineManager/mine0 OnPointerClick", "network off", "send GameMenuManager/mineManager DigMine", "wait 2");
            Assert.NotNull(Runner.FindObject("GameMenuManager/mineManager/digButton"));  // the server was not reached: nothing is dug
            game.Do("network on", "send GameMenuManager/mineManager DigMine", "wait 2");
            Assert.NotNull(Runner.FindObject("GameMenuManager/mineManager/collectButton"));
            game.Do("send GameMenuManager/mineManager CollectMineReward");
            // After collecting, the player holds 25 gems, and exactly one local notification has
            // been scheduled by this point.
            Assert.Equal(25, Player.playerGems);
            Assert.Single(VoxelBusters.NativePlugins.NPBinding.NotificationService.ScheduledNotifications);
            AssertEventCodeClean();
        }
    }

    [Fact]
    public void SkillsShowTheWarlordLevelLevelUpRaisesItAndAnUnlockedWarlordIsChosen()
    {
        using (var game = AtMainMenu())
        {
            // The skills panel shows level 1 for a new warlord. After it is closed, a single
            // ClickLevelUp makes both the skills panel and the warlord chooser show 11.
            game.Do("send GameMenuManager ClickHeroSkills", "wait 2");
            // The trailing newline makes the match exact, so a level such as 11 would not pass for
            // 1.
            Assert.Contains("heroSkillsManager/levelText: 1\n", game.Screen());
            game.Do("send GameMenuManager/heroSkillsManager ClickCloseSkills", "wait 3", "send GameMenuManager ClickLevelUp",
                "send GameMenuManager ClickHeroSkills", "wait 2");
            Assert.Contains("heroSkillsManager/levelText: 11", game.Screen());
            game.Do("send GameMenuManager/heroSkillsManager ClickCloseSkills", "wait 3", "send GameMenuManager ClickChangeHero", "wait 2");
            Assert.Contains("chooseHeroManager/levelText: 11", game.Screen());
            game.Do("send GameMenuManager/chooseHeroManager ClickChosenHero", "wait 2");

            // A second warlord, the prize of an event: closing the events opens the warlords, and the player changes to it.
            Enter(game, "City");
            game.Do("send " + Events + " ClickPlay", "wait 3", "send " + Events + " ClickFinishCollectPrize", "send GameMenuManager ClickCloseEventsPopup", "wait 3");
            Assert.Contains("chooseHeroManager/nameText: Aelwyn, Elf Queen", game.Screen());
            // Next moves from the current warlord to the prize warlord, which starts at level 1
            // even though the first was raised to 11. Choosing it makes the current hero's card
            // army Orcs.
            game.Do("send GameMenuManager/chooseHeroManager ClickNextHero", "wait 1");
            string orc = game.Screen();
            Assert.Contains("chooseHeroManager/nameText: Grukk, Orc Chief", orc);
            Assert.Contains("chooseHeroManager/levelText: 1\n", orc);
            game.Do("send GameMenuManager/chooseHeroManager ClickChosenHero", "wait 2");
            Assert.Equal(CardArmy.Orcs, Player.currentHero.cardScript.cardArmy);
            AssertEventCodeClean();
        }
    }

    [Fact]
    public void TournamentEndRewardIsShownAndCollected()
    {
        using (var game = AtMainMenu())
        {
            // The player registers before entering the Arena event, and entering leaves the gem
            // count at 0.
            game.Do("click GameMenuManager/registerButton", "wait 2", "type GameMenuManager/registerPopup/inputFieldPassword secret123",
                "type GameMenuManager/registerPopup/inputFieldEmail arena@fan.test", "click GameMenuManager/registerPopup/okButton", "wait 3");
            Enter(game, "Arena");
            Assert.Equal(0, Player.playerGems);
            // Play sets Tournament mode, but the matches are not played. A win (score 1) and then
            // a forfeit (score 0) are saved directly, with a one-second wait after each for the
            // callback.
            game.Do("send " + Events + " ClickPlay", "wait 2");
            Assert.Equal(PlayModes.Tournament, GameMenuManager.playMode);
            Player.SaveMatchResult(MatchType.TournamentBot, 1f, null, BattleResult.BattleVictory, Player.globalVars, (ok, error, result) => { });
            game.Do("wait 1");
            Player.SaveMatchResult(MatchType.TournamentBot, 0f, null, BattleResult.Forfeit, Player.globalVars, (ok, error, result) => { });
            game.Do("wait 1");
            // After one win and one forfeit, the victory count is 1, stage 1 is listed as lost and
            // the current stage is 2. A loss therefore moves the tournament on just as a win does.
            Assert.Equal(1, Player.tournamentCurrentVictories);
            Assert.Equal(new[] { 1 }, Record("tournament_arena").StagesLost);
            Assert.Equal(2, Record("tournament_arena").CurrentStage);

            // Raising the event's CurrentEventVersion to 2 before the menu reloads brings up the
            // result popup, showing position 1 and a reward of 30.
            Player.availableTimedEvents.Find(e => e.UniqueId == "tournament_arena").CurrentEventVersion = 2;
            UnityEngine.SceneManagement.SceneManager.LoadScene("GameMenu");
            game.Do("wait 6");
            string result = game.Screen();
            Assert.Contains("tournamentResultPopup/tournamentTitle: Tournament results", result);
            Assert.Contains("tournamentResultPopup/rankLabel: Position: 1", result);
            Assert.Contains("tournamentResultPopup/reward0/individualCardQuantity: 30", result);
            game.Do("send GameMenuManager/tournamentResultPopup CollectTournamentReward", "wait 2");
            Assert.Equal(40, Player.playerGems);  // 10 for the won match (title data RankedWinGems), 30 collected
            AssertEventCodeClean();
        }
    }
}
