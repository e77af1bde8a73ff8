using System.Linq;
using UnityEngine;
using Xunit;

// The tutorial: a new account's scripted stages from the start to the main menu, the script's hold on the turn,
// skipping, a lost stage played again, and replaying the tutorial from the main menu.
public class TutorialTests
{
    const string HandCard = "BattleManager/playerHand/cardPrefab(Clone)";
    const string Hero = "BattleManager/playerManager/cardPrefab(Clone)";

    static Game AtTutorial()
    {
        // Play on a new account leads into the tutorial battle, and the wait lets it load.
        return new Game().Do("click LoginMenuManager/playButton", "wait 20");
    }

    // A stage as its script asks: the card to the board, end the turn, then the unit onto the enemy warlord.
    static void PlayStage(Game game)
    {
        // The waits let each step finish before the next one starts.
        game.Do("drag " + HandCard + " 0 -1.7", "wait 3", "send BattleManager EndTurnClick", "wait 15",
            "drag BattleManager/playerMinionManager/cardPrefab(Clone) onto BattleManager/enemyManager/cardPrefab(Clone)", "wait 15");
    }

    static string SavedTips()
    {
        return PlayFab.PlayFabStandIn.Server.Accounts.Single().Data["TipsData"].Value;
    }

    [Fact]
    public void NewAccountPlaysTheTutorialToTheMainMenu()
    {
        using (var game = AtTutorial())
        {
            string screen = game.Screen();
            Assert.Contains("smirkilTip/tipText: Defeat the enemy warlord!", screen);
            Assert.Contains("tutorialTip/tipText: Drag this card to the board.", screen);
            Assert.NotNull(Runner.FindObject("BattleManager/tutorialPointer/pointer"));
            PlayStage(game);
            // Winning the first stage saves index 1 and leaves the tutorial marked not completed.
            Assert.Contains("\"tutorialCompletedFlag\":false,\"tutorialStageIndex\":1", SavedTips());
            game.Do("click BattleManager/tutorialLesson/playButton", "wait 20");
            PlayStage(game);
            // The last stage wants a click on Hero before its closing text shows.
            game.Do("click " + Hero, "wait 3");
            Assert.Contains("Well done!", game.Screen());
            game.Do("wait 10");
            Assert.Equal("GameMenu", game.Scene);
            Assert.Contains("\"tutorialCompletedFlag\":true,\"tutorialStageIndex\":2", SavedTips());
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void ScriptHoldsTheTurnAndSkipWinsEveryStageButTheLast()
    {
        using (var game = AtTutorial())
        {
            // While the script holds the turn, ending it is refused and the card stays in hand.
            game.Do("send BattleManager EndTurnClick", "wait 5");
            Assert.Contains("Can't end turn because it's scripted tutorial", game.Output.ToString());
            Assert.NotNull(Runner.FindObject(HandCard));
            game.Do("send BattleManager ClickSkip", "wait 15", "send BattleManager ClickPlayNextTutorial", "wait 20");
            Assert.Contains("\"tutorialStageIndex\":1", SavedTips());
            // Skip is refused on the last stage (index 1): the battle goes on and the saved index
            // is unchanged.
            game.Do("send BattleManager ClickSkip", "wait 15");
            Assert.Contains("ClickSkip but tutorialStageIndex too high = 1", game.Output.ToString());
            Assert.Equal("Battle", game.Scene);
            Assert.Contains("\"tutorialStageIndex\":1", SavedTips());
        }
    }

    [Fact]
    public void LostStageIsPlayedAgain()
    {
        using (var game = AtTutorial())
        {
            game.Do("send BattleManager ClickExitBattle", "wait 15");
            string output = game.Output.ToString();
            Assert.Contains("battleWinner Enemy", output);
            // Split yields one more piece than there are matches. The tips sequence ran twice
            // because the stage restarted after the loss, and its index stays 0.
            Assert.Equal(2, output.Split("Starting TutorialFirstTipsSequence").Length - 1);
            Assert.Contains("\"tutorialStageIndex\":0", SavedTips());
        }
    }

    [Fact]
    public void MainMenuReplaysTheTutorialAndItsExitLeadsBack()
    {
        using (var game = Game.NewPlayerAtMainMenu())
        {
            game.Do("send GameMenuManager ClickReplayTutorial", "wait 20");
            Assert.Equal("Battle", game.Scene);
            Assert.Contains("tutorialTip/tipText: Drag this card to the board.", game.Screen());
            game.Do("send BattleManager ClickExitBattle", "wait 5");
            Assert.Equal("GameMenu", game.Scene);
            // Replaying does not clear the completed flag.
            Assert.Contains("\"tutorialCompletedFlag\":true", SavedTips());
        }
    }

    // The cut scene before the tutorial, opened on the save of a new player who chose a warlord: its three texts in
    // turn (a click shortens a wait), then the tutorial's first stage.
    [Fact]
    public void PreTutorialShowsItsTextsThenTheTutorial()
    {
        string folder;
        // A first run that only presses play and quits leaves a new player's save in its folder,
        // and the second run opens on that save.
        using (var first = new Game().Do("click LoginMenuManager/playButton", "quit"))
            folder = first.Folder;
        using (var game = new Game(folder, scene: "PreTutorial"))
        {
            Assert.Contains("PreTutorialManager/textFar: A dark army marches on the realm...", game.Screen());
            game.Do("click PreTutorialManager");
            Assert.Contains("PreTutorialManager/textNear: My lady, the enemy is at our gates!", game.Screen());
            game.Do("click PreTutorialManager");
            Assert.Contains("PreTutorialManager/textNear: Lead us into battle, my lady!", game.Screen());
            // With no click, the last text runs out its own wait before the battle loads.
            game.Do("wait 30");
            Assert.Equal("Battle", game.Scene);
            Assert.Contains("tutorialTip/tipText: Drag this card to the board.", game.Screen());
            Assert.Empty(Engine.Errors);
        }
    }
}
