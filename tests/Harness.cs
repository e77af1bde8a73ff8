using System;
using System.IO;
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
        Engine.Reset();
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
        Engine.Reset();
    }
}
