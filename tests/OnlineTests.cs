using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class OnlineTests
{
    static Game AtMainMenu()
    {
        var game = new Game();
        var pd = GameObject.Find("PlayerDataManager").GetComponent<PlayerDataManager>();
        pd.GrantWarlord(pd.GetStarterHeroes()[0], true, (ok, err) => { });
        game.Runner.RunUntilIdle(5);
        pd.RegisterToPlayFab("tester", "secret1", "t@x.io", (ok, err) => { });
        game.Runner.RunUntilIdle(5);
        typeof(PlayerDataManager).GetProperty("tutorialCompletedFlag").SetValue(pd, true);
        UnityEngine.SceneManagement.SceneManager.LoadScene("GameMenu");
        game.Runner.RunUntilIdle(5);
        return game;
    }

    static void Dump(Game game, string file)
    {
        System.IO.File.WriteAllText("/tmp/on/" + file, game.Output.ToString() + "\nERRORS\n" + string.Join("\n", Engine.Errors));
    }

    [Fact]
    public void ScratchRanked()
    {
        using (var game = AtMainMenu())
        {
            game.Output.WriteLine("@@@ CLICK");
            game.Do("send GameMenuManager ClickPlayRanked", "wait 10");
            var sw = System.Diagnostics.Stopwatch.StartNew();
            while (sw.Elapsed.TotalSeconds < 5) game.Do("wait 1");
            game.Screen();
            Dump(game, "ranked.txt");
        }
    }

    [Fact]
    public void ScratchOffline()
    {
        using (var game = AtMainMenu())
        {
            try
            {
                game.Output.WriteLine("@@@ DROP");
                Application.internetReachability = NetworkReachability.NotReachable;
                PlayFab.PlayFabStandIn.Offline = true;
                game.Do("wait 1", "screen");
                game.Output.WriteLine("@@@ CLICK");
                game.Do("send GameMenuManager ClickPlayRanked", "screen");
                Dump(game, "offline.txt");
            }
            finally { Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
        }
    }
}
