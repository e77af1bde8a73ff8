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
        Root("GameMenuManager", "GameMenuManager", "PhotonView");
        // menu: the quest popup's three slots and the finished quest's display, as the scene holds them
        var menu = GameObject.Find("GameMenuManager"); Engine.FillSerializedReferences(menu); var m = menu.GetComponent<GameMenuManager>();
        m.questManager.questSlots = new[] { 1, 2, 3 }.Select(i => { var slot = Root("questSlot" + i, "QuestSlot"); slot.transform.SetParent(m.questPopup.transform); return slot.GetComponent<QuestSlot>(); }).ToArray();
        m.finishedQuestPopup.gameObject.AddComponent<QuestCompleted>(); Engine.FillSerializedReferences(m.finishedQuestPopup.gameObject);
        foreach (var popup in menu.GetComponentsInChildren<PopupMenu>()) popup.gameObject.SetActive(false);  // every popup starts closed
        UnityEngine.Object.DestroyImmediate(m.smirkilTip.battleManager.gameObject);  // no battle in the menu: the tip finds none
    }

    static void Battle()
    {
        Common();
        Shared("NetworkManager", "NetworkCustomManager");
        Root("BattleManager", "BattleManager", "BattleNetworkManager", "BattleCommsManager", "PhotonView");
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
