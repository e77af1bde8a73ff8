using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

// The scenes of the game, built as Unity would load them: root objects with the game's own managers; the engine
// stand-in fills the references left unset (data/scenes/*.json holds the values that the scenes set).
public static class Scenes
{
    public const string First = "Boot";
    static readonly Assembly game = Assembly.Load("Game");

    public static void RegisterAll()
    {
        SceneManager.RegisterBuilder(First, Boot);
        SceneManager.RegisterBuilder("Intro", Intro);
        SceneManager.RegisterBuilder("LoginMenu", LoginMenu);
        SceneManager.RegisterBuilder("GameMenu", GameMenu);
        SceneManager.RegisterBuilder("Battle", Battle);
        SceneManager.RegisterBuilder("CardsMenu", CardsMenu);
        SceneManager.RegisterBuilder("DeckCreation", DeckCreation);
        SceneManager.RegisterBuilder("ClosedDeckMenu", ClosedDeckMenu);
        SceneManager.RegisterBuilder("ShopMenu", ShopMenu);
        SceneManager.RegisterBuilder("PostTutorial", PostTutorial);
    }

    public static void Start()
    {
        SceneManager.LoadScene(First);
    }

    static void Boot()
    {
        Root("DownloadObbExample", "DownloadObbExample");
    }

    static void Intro()
    {
        Common();
        Root("LoginManager", "LoginManager");
        Root("MessagePopup", "MessagePopup");
    }

    static void LoginMenu()
    {
        Common();
        Root("LoginMenuManager", "LoginMenuManager");
    }

    static void GameMenu()
    {
        Common();
        Shared("NetworkManager", "NetworkCustomManager");
        GameMenuManager menu = Root("GameMenuManager", "GameMenuManager", "PhotonView").GetComponent<GameMenuManager>();
        menu.photonView = menu.GetComponent<PhotonView>();
        var offline = new GameObject("offlinePopup");
        offline.transform.SetParent(menu.transform);
        menu.offlinePopup = offline.AddComponent<OfflinePopup>();
        foreach (string label in new[] { "buttonLocalizeComponent", "contentLabelLocalizeComponent" })
        {
            var text = new GameObject(label);
            text.transform.SetParent(offline.transform);
            text.AddComponent<TMPro.TextMeshPro>();
            typeof(OfflinePopup).GetField(label, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(menu.offlinePopup, text.AddComponent<I2.Loc.Localize>());
        }
        Engine.FillSerializedReferences(menu.gameObject);
        UnityEngine.Object.DestroyImmediate(menu.smirkilTip.battleManager.gameObject); // the menu has no battle
    }

    static void Battle()
    {
        Common();
        Shared("NetworkManager", "NetworkCustomManager");
        Root("BattleManager", "BattleManager", "BattleNetworkManager", "BattleCommsManager", "PhotonView");
        BattleCommsManager comms = GameObject.Find("BattleManager").GetComponent<BattleCommsManager>();
        comms.photonView = comms.GetComponent<PhotonView>();
    }

    static void CardsMenu()
    {
        Common();
        Root("CardsMenuManager", "CardsMenuManager", "CardAlbumManager");
    }

    static void DeckCreation()
    {
        Common();
        Root("MenuDeckCreation", "MenuDeckCreation");
    }

    static void ClosedDeckMenu()
    {
        Common();
        Root("ClosedDeckManager", "ClosedDeckManager");
    }

    static void ShopMenu()
    {
        Common();
        Root("ShopManager", "ShopManager");
    }

    static void PostTutorial()
    {
        Common();
        Root("PostTutorialManager", "PostTutorialManager");
    }

    // What every scene holds: its camera, and the objects that the game keeps across scenes (DontDestroyOnLoad)
    // or finds by name, made only where none is left from an earlier scene.
    static void Common()
    {
        GameObject camera = Root("Main Camera", "Camera", "AudioListener");
        camera.tag = "MainCamera";
        Shared("PlayerDataManager", "PlayerDataManager");
        Shared("BlockingOverlay", "BlockingOverlay");
    }

    static GameObject Shared(string name, params string[] components)
    {
        return GameObject.Find(name) ?? Root(name, components);
    }

    // A root object carrying the named components (game classes or engine ones).
    public static GameObject Root(string name, params string[] components)
    {
        var go = new GameObject(name);
        foreach (string typeName in components)
        {
            Type type = game.GetType(typeName) ?? typeof(Component).Assembly.GetType("UnityEngine." + typeName)
                ?? StandInAssets.FindType(typeName);
            go.AddComponent(type);
        }
        return go;
    }
}
