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

    public Game(string persistentFolder = null)
    {
        folder = persistentFolder ?? Path.Combine(Path.GetTempPath(), "ffc-test-" + Guid.NewGuid().ToString("N"));
        Reset();
        Application.SetPersistentDataPath(folder);
        Console.SetOut(Output);
        Runner = new Runner(Output);
        Runner.Start();
    }

    public string Folder { get { return folder; } }

    public Game Do(params string[] commands)
    {
        foreach (string c in commands)
            Runner.Execute(c);
        return this;
    }

    public string Screen()
    {
        int start = Output.ToString().Length;
        Runner.PrintScreen();
        return Output.ToString().Substring(start);
    }

    public string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

    public void Dispose()
    {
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
        var fields = typeof(PlayerDataManager).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .Where(f => !f.IsLiteral && !f.IsInitOnly);
        if (statics == null)
            statics = fields.ToDictionary(f => f, f => f.GetValue(null));
        foreach (var entry in statics)
            entry.Key.SetValue(null, entry.Value);
    }
}
