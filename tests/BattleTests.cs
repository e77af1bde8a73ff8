using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
    static Game AtBattle()
    {
        var game = new Game();
        var pd = GameObject.Find("PlayerDataManager").GetComponent<PlayerDataManager>();
        pd.GrantOfflineWarlord(pd.heroCollection.cardLibrary[0]);
        pd.currentPlayerDeck = new CardDeck(pd.prebuiltDeckCollection.deckCollection[0]);
        UnityEngine.SceneManagement.SceneManager.LoadScene("GameMenu");
        game.Runner.RunUntilIdle(5);
        game.Do("send GameMenuManager ClickPlayPractice", "wait 3");
        var bm = GameObject.Find("BattleManager").GetComponent<BattleManager>();
        bm.SetEnemyPrebuiltDeckData(pd.practiceDecks.deckCollection[1]);
        bm.StartCoroutine(bm.LoadAIOpponent());
        game.Runner.RunUntilIdle(5);
        return game;
    }

    [Fact]
    public void Explore()
    {
        using (var game = AtBattle())
        {
            int start = game.Output.ToString().IndexOf("Starting battleManager");
            game.Do("screen", "wait 5", "screen");
            System.IO.File.WriteAllText("/tmp/battle-out.txt", game.Output.ToString().Substring(start) + string.Join("\n", Engine.Errors.Select(e => e.ToString())));
        }
    }
}
