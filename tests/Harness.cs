using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as the player does, in a fresh save folder, and keeps what it prints.
public sealed class Game : IDisposable
{
    public readonly StringWriter Output = new StringWriter();
    public readonly Runner Runner;
    readonly TextWriter console = Console.Out;
    readonly string folder;

    public Game(string persistentFolder = null, bool networkOff = false, string scene = null)
    {
        // Without a given folder, a GUID makes a new empty save folder for each game.
        folder = persistentFolder ?? Path.Combine(Path.GetTempPath(), "ffc-test-" + Guid.NewGuid().ToString("N"));
        // Resetting before the start keeps an earlier game's state out of this one; the first call
        // also takes the snapshot of statics.
        Reset();
        Application.SetPersistentDataPath(folder);
        Console.SetOut(Output);
        Runner = new Runner(Output);
        // The variable is read only during Start and is cleared afterwards, so later games start
        // with the network on.
        Environment.SetEnvironmentVariable("GAME_NETWORK", networkOff ? "off" : null);  // as GAME_NETWORK=off before the start
        Runner.Start(scene);
        Environment.SetEnvironmentVariable("GAME_NETWORK", null);
    }

    public string Folder { get { return folder; } }

    // A new player taken from the start to the main menu as a user goes: play with the first warlord, which starts
    // the tutorial; skip its first stage (the skip button's message), win the last one (the card to the board, end
    // the turn, the unit onto the enemy warlord), and go on through the post-tutorial scene to "GameMenu".
    public static Game NewPlayerAtMainMenu()
    {
        var game = new Game();
        game.Do("click LoginMenuManager/playButton", "wait 20", "send BattleManager ClickSkip", "wait 15",
            "click BattleManager/tutorialLesson/playButton", "wait 20",
            "drag BattleManager/playerHand/cardPrefab(Clone) 0 -1.7", "wait 3", "send BattleManager EndTurnClick", "wait 15",
            "drag BattleManager/playerMinionManager/cardPrefab(Clone) onto BattleManager/enemyManager/cardPrefab(Clone)", "wait 15",
            "click BattleManager/playerManager/cardPrefab(Clone)", "wait 15");
        // Fails early with everything printed so far, so a broken setup shows why.
        if (game.Scene != "GameMenu")
            throw new InvalidOperationException("the new player did not reach the main menu but " + game.Scene + ":\n" + game.Output);
        return game;
    }

    public Game Do(params string[] commands)
    {
        foreach (string c in commands)
            Runner.Execute(c);
        return this;
    }

    public string Screen()
    {
        // Only the text printed by this call is returned, found by the length of Output before it.
        int start = Output.ToString().Length;
        Runner.PrintScreen();
        return Output.ToString().Substring(start);
    }

    public string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

    public void Dispose()
    {
        // The console is restored before the reset so that nothing printed later lands in this
        // game's Output.
        Console.SetOut(console);
        Reset();
    }

    // A new start of the program: the engine, the stand-ins and the game's static fields as they were at first.
    static Dictionary<FieldInfo, object> statics;

    static void Reset()
    {
        Engine.Reset();
        PlayFab.PlayFabStandIn.Reset();
        PhotonNetwork.TestReset();
        I2.Loc.LocalizationManager.TestReset();
        DG.Tweening.DOTween.Clear();
        OnePF.OpenIAB.TestReset();
        OpenIABEventManager.TestClearSubscribers();
        // Open generic types are skipped because their static fields cannot be read without type
        // arguments. Constant and readonly fields are excluded because they cannot be set back,
        // and DeclaredOnly reads each field once, from its own type.
        var fields = typeof(PlayerDataManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly);
        // The snapshot is taken once per process, at the first Reset, and every later reset
        // restores those same values.
        if (statics == null)
            statics = fields.ToDictionary(f => f, f => f.GetValue(null));
        foreach (var entry in statics)
            entry.Key.SetValue(null, entry.Value);
    }
}
