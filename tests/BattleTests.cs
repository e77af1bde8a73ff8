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
        UnityEngine.Random.InitState(1);
        game.Do("send GameMenuManager ClickPlayPractice", "wait 3");
        Engine.Errors.Clear();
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
            game.Do("wait 5", "wait 5", "click playerHand/cardPrefab(Clone)", "send BattleManager ClickMulliganDone", "wait 5", "screen");
            game.Do(System.IO.File.ReadAllLines("/tmp/cmds.txt"));
            var rs = (System.Collections.IList)typeof(Engine).GetField("routines", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
            foreach (var r in rs)
            {
                var st = (System.Collections.IEnumerable)r.GetType().GetField("stack").GetValue(r);
                game.Output.WriteLine("ROUTINE " + r.GetType().GetField("owner").GetValue(r) + " done=" + r.GetType().GetField("done").GetValue(r) + " " + string.Join(" > ", st.Cast<object>().Select(x => x.GetType().Name)));
            }
            foreach (var c in Object.FindObjectsOfType<CardScript>(true))
                game.Output.WriteLine("CARD " + Runner.Path(c.transform) + " active=" + c.gameObject.activeInHierarchy + " state=" + c.cardState + " name=" + c.nameText.text + "/" + c.nameText.gameObject.activeSelf + " pos=" + c.transform.position + " frame=" + c.cardFrame.gameObject.activeSelf + " back=" + c.cardBack.gameObject.activeSelf + " rot=" + c.transform.eulerAngles);
            System.IO.File.WriteAllText("/tmp/battle-out.txt", game.Output.ToString().Substring(start) + string.Join("\n", Engine.Errors.Select(e => e.ToString())));
        }
    }
}
