using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Abstractions;

public class DeckTests
{
    readonly ITestOutputHelper log;
    public DeckTests(ITestOutputHelper log) { this.log = log; }

    [Fact]
    public void Scratch2()
    {
        using (var game = new Game())
        {
            var pd = GameObject.Find("PlayerDataManager").GetComponent<PlayerDataManager>();
            pd.GrantWarlord(pd.heroCollection.cardLibrary[0], true, (ok, err) => { Console.WriteLine("GRANT " + ok + " " + err?.ErrorMessage); });
            game.Do("wait 3");
            SceneManager.LoadScene("ClosedDeckMenu");
            game.Do("wait 1");
            int mark = game.Output.ToString().Length;
            try {
            game.Do("screen", "send ClosedDeckManager ClickDeck2", "screen", "send ClosedDeckManager ClickRefresh", "screen", "send ClosedDeckManager/confirmRefreshDecksPopup OnOkClick", "screen",
               "send ClosedDeckManager ClickDeck1", "send ClosedDeckManager ClickChooseDeck", "screen");
            } finally {
            log.WriteLine(game.Output.ToString().Substring(mark));
            foreach (var e in Engine.Errors) log.WriteLine("ERR " + e);
            }
        }
    }

    [Fact]
    public void Scratch()
    {
        using (var game = new Game())
        {
            var pd = GameObject.Find("PlayerDataManager").GetComponent<PlayerDataManager>();
            pd.GrantWarlord(pd.heroCollection.cardLibrary[0], true, (ok, err) => { Console.WriteLine("GRANT " + ok + " " + err?.ErrorMessage); });
            game.Do("wait 3");
            SceneManager.LoadScene("CardsMenu");
            game.Do("wait 1");
            int mark = game.Output.ToString().Length;
            try {
            game.Do("send CardsMenuManager/deckListManager ClickDeckSelectButton 1", "screen");
            game.Do("drag CardsMenuManager/albumCard0 6 0", "screen", "drag CardsMenuManager/albumCard0 6 0", "drag CardsMenuManager/albumCard0 6 0",
                "drag CardsMenuManager/albumCard1 6 0",
                "drag CardsMenuManager/cardListHolder/listTransform/cardListItemPrefab(Clone) 0 0",
                "send CardsMenuManager/cardListHolder ClickDeckFullView",
                "type CardsMenuManager/cardListHolder/deckNameInputField My Deck",
                "send CardsMenuManager ClickDoneEditing");
            game.Screen();
            game.Do("send CardsMenuManager/deckListManager ClickDeckSelectButton 1", "screen");
            } finally {
            log.WriteLine(game.Output.ToString().Substring(mark));
            foreach (var f in Directory.GetFiles(game.Folder)) log.WriteLine(f + "\n" + File.ReadAllText(f).Substring(0, Math.Min(3000, File.ReadAllText(f).Length)));
            foreach (var e in Engine.Errors) log.WriteLine("ERR " + e);
            }
        }
    }
}
