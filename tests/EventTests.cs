using System.Linq;
using UnityEngine;
using Xunit;

public class EventTests
{
    const string Events = "GameMenuManager/eventsPopup";

    // Until Game.NewPlayerAtMainMenu() lands: a new account given its first warlord, in "GameMenu".
    static Game AtMainMenu()
    {
        var game = new Game();
        var pdm = GameObject.Find("PlayerDataManager").GetComponent<PlayerDataManager>();
        pdm.GrantWarlord(pdm.GetStarterHeroes()[0], true, (ok, err) => { });
        game.Runner.RunUntilIdle(5);
        UnityEngine.SceneManagement.SceneManager.LoadScene("GameMenu");
        game.Runner.RunUntilIdle(5);
        return game;
    }

    static PlayerDataManager Player { get { return GameObject.Find("PlayerDataManager").GetComponent<PlayerDataManager>(); } }

    [Fact]
    public void Scratch()
    {
        using (var game = AtMainMenu())
        {
            game.Do("send GameMenuManager ClickDungeons", "screen", "send " + Events + " ClickStartEventWithGems", "screen", "send " + Events + " ClickPlay", "wait 5", "screen");
            System.IO.File.WriteAllText("/tmp/ev-out.txt", game.Output.ToString() + string.Join("\n", Engine.Errors));
        }
    }
}
