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
    }

    static void Battle()
    {
        Common();
        Shared("NetworkManager", "NetworkCustomManager");
        GameObject root = Root("BattleManager", "BattleManager", "BattleNetworkManager", "BattleCommsManager", "PhotonView");
        var manager = root.GetComponent<BattleManager>();
        // The card prefab: a card with its renderers, texts and collider.
        var card = new GameObject("cardPrefab");
        card.transform.SetParent(root.transform);
        Engine.MarkPrefab(card);
        card.AddComponent<CardScript>();
        card.AddComponent<BoxCollider2D>();
        manager.cardPrefab = card;
        // The scene's objects at every depth, and its slot arrays (mana gems, cemetery slots...) filled.
        var done = new HashSet<object>();
        for (int pass = 0; pass < 4; pass++)
        {
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true).ToList())
            {
                if (done.Add(t))
                    Engine.FillSerializedReferences(t.gameObject);
                foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
                    foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    {
                        if (!f.FieldType.IsArray || !(f.GetValue(mb) is Array a) || a.Length > 0)
                            continue;
                        Type e = f.FieldType.GetElementType();
                        if (!typeof(Component).IsAssignableFrom(e) || e.IsAbstract)
                            continue;
                        int count = f.Name == "manaSlots" ? 10 : 5;
                        Array slots = Array.CreateInstance(e, count);
                        for (int i = 0; i < count; i++)
                        {
                            var slot = new GameObject(f.Name + i);
                            slot.transform.SetParent(t);
                            slot.transform.localPosition = new Vector3(0, -i, 0);
                            slots.SetValue(e == typeof(Transform) ? slot.transform : slot.AddComponent(e), i);
                        }
                        f.SetValue(mb, slots);
                    }
            }
        }
        // The prefabs that the battle's assets name (animations, particles), made afresh with each scene.
        foreach (ScriptableObject asset in new ScriptableObject[] { manager.battleAnims, manager.cardSprites })
            foreach (FieldInfo f in asset.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                if (!typeof(GameObject).IsAssignableFrom(f.FieldType) && !typeof(Component).IsAssignableFrom(f.FieldType) || f.GetValue(asset) as UnityEngine.Object)
                    continue;
                var prefab = new GameObject(f.Name);
                prefab.transform.SetParent(root.transform);
                Engine.MarkPrefab(prefab);
                f.SetValue(asset, f.FieldType == typeof(GameObject) ? (object)prefab : prefab.AddComponent(f.FieldType));
            }
        // Each side's own objects: the player's below, the opponent's above.
        manager.playerManager.isPlayer = manager.playerHand.isPlayer = manager.playerDeck.isPlayer = true;
        manager.reconnectPopup.gameObject.SetActive(false);
        manager.playerHand.transform.position = new Vector3(0, -6.5f, 0);
        manager.enemyHand.transform.position = new Vector3(0, 6.5f, 0);
        manager.playerDeck.transform.position = new Vector3(8, -3, 0);
        manager.enemyDeck.transform.position = new Vector3(8, 3, 0);
        foreach (var side in new[] { manager.playerMinionManager, manager.enemyMinionManager })
        {
            float y = side == manager.playerMinionManager ? -1.7f : 1.7f;
            side.rightSlotPos = new[] { new Vector2(2.2f, y), new Vector2(4.4f, y), new Vector2(6.6f, y) };
            side.leftSlotPos = new[] { new Vector2(-2.2f, y), new Vector2(-4.4f, y), new Vector2(-6.6f, y) };
        }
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
