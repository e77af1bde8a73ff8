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
        Root("BattleManager", "BattleManager", "BattleNetworkManager", "BattleCommsManager", "PhotonView");
    }

    // The album (a page of card slots on the left), the deck list and the card list of a deck on the right (x >= 3,
    // where album cards are dropped), army tabs; list items are made from their prefabs.
    static void CardsMenu()
    {
        Common();
        GameObject root = Root("CardsMenuManager", "CardsMenuManager", "CardAlbumManager");
        T Child<T>(GameObject parent, string name, float x, float y) where T : Component
        {
            var go = new GameObject(name);
            if (typeof(T) == typeof(AlbumCard) || typeof(T) == typeof(ArmyListItem) || typeof(T) == typeof(CardListItemScript) || typeof(T) == typeof(ClickButtonNavigation))
                go.AddComponent<BoxCollider2D>();
            go.transform.SetParent(parent.transform);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
        var album = root.GetComponent<CardAlbumManager>();
        album.cardSlots = Enumerable.Range(0, 8).Select(i => Child<AlbumCard>(root, "albumCard" + i, -6 + 2 * (i % 4), 2 - 3 * (i / 4))).ToArray();
        root.GetComponent<CardsMenuManager>().bigCardDisplay = Child<BasicCardScript>(root, "bigCardDisplay", 0, 0);
        var holder = Child<CardListHolder>(root, "cardListHolder", 6, 3);
        holder.cardToDisplay = Child<BasicCardScript>(holder.gameObject, "cardToDisplay", -2, 0);
        foreach (string prefabName in new[] { "cardListItemPrefab", "cardListItemDeckPrefab" })
        {
            var item = Child<CardListItemScript>(holder.gameObject, prefabName, 0, 0);
            item.yMinThreshold = -100;
            item.yMaxThreshold = 100;
            Engine.MarkPrefab(item.gameObject);
            typeof(CardListHolder).GetField(prefabName).SetValue(holder, item.gameObject);
        }
        holder.deckInfoMgr = Child<DeckInfoManager>(holder.gameObject, "deckInfoMgr", 0, 0);
        holder.deckInfoMgr.deleteDeckButton = Child<ClickButtonNavigation>(holder.deckInfoMgr.gameObject, "deleteDeckButton", 0, -2);
        holder.deckInfoMgr.deleteDeckButton.target = root;
        holder.deckInfoMgr.deleteDeckButton.message = "ClickDeleteDeck";
        holder.deckInfoMgr.manaCounterArray = Enumerable.Range(0, 7).Select(i => Child<ManaCounter>(holder.deckInfoMgr.gameObject, "manaCounter" + i, i, 0)).ToArray();
        var decks = Child<DeckListManager>(root, "deckListManager", 6, 0);
        decks.deckSlots = Enumerable.Range(0, 4).Select(i => Child<DeckHeaderScript>(decks.gameObject, "deckSlot" + i, 0, -i)).ToArray();
        var armies = Child<ArmyListManager>(root, "armyListManager", -6, 4);
        armies.armySlots = Enumerable.Range(0, 4).Select(i => Child<ArmyListItem>(armies.gameObject, "army" + i, i, 0)).ToArray();
        foreach (var army in armies.armySlots)
        {
            army.target = armies.gameObject;
            army.message = "ClickArmy";
            army.param = Array.IndexOf(armies.armySlots, army);
        }
    }

    // The editor's deck maker: card and deck lists of toggles (from their prefabs), dropdowns and input fields wired
    // to the manager as the scene's events were.
    static void DeckCreation()
    {
        Common();
        GameObject root = Root("MenuDeckCreation", "MenuDeckCreation");
        var manager = root.GetComponent<MenuDeckCreation>();
        T Field<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(root.transform);
            var c = go.AddComponent<T>();
            typeof(MenuDeckCreation).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, c);
            return c;
        }
        var cardGroup = Field<UnityEngine.UI.ToggleGroup>("cardListToggleGroup");
        var deckGroup = Field<UnityEngine.UI.ToggleGroup>("deckToggleGroup");
        Engine.MarkPrefab(Field<DeckCreationCardItem>("cardListItemPrefab").gameObject);
        Engine.MarkPrefab(Field<DeckCreationDeckItem>("deckItemPrefab").gameObject);
        root.transform.Find("cardListItemPrefab").gameObject.AddComponent<UnityEngine.UI.Toggle>().group = cardGroup;
        root.transform.Find("deckItemPrefab").gameObject.AddComponent<UnityEngine.UI.Toggle>().group = deckGroup;
        Field<UnityEngine.UI.Dropdown>("armyFilter").options.Add(new UnityEngine.UI.Dropdown.OptionData("All"));
        root.transform.Find("armyFilter").GetComponent<UnityEngine.UI.Dropdown>().onValueChanged.AddListener(manager.OnArmyFilteredChanged);
        Field<UnityEngine.UI.Dropdown>("existingDecks").onValueChanged.AddListener(manager.OnExistingDeckSelected);
        Field<UnityEngine.UI.Dropdown>("abilities").onValueChanged.AddListener(manager.OnAbilitySelected);
        Field<UnityEngine.UI.InputField>("cardNameFilter").onEndEdit.AddListener(text => manager.FilterCards());
        Field<UnityEngine.UI.InputField>("renameDeckInputField").onEndEdit.AddListener(text => manager.RenameCurrentDeck());
        Field<UnityEngine.UI.InputField>("heroAttackField").onEndEdit.AddListener(text => manager.ChangeHeroAttack());
        Field<UnityEngine.UI.InputField>("heroLifeField").onEndEdit.AddListener(text => manager.ChangeHeroLife());
        Field<UnityEngine.UI.InputField>("heroManaField").onEndEdit.AddListener(text => manager.ChangeHeroMana());
    }

    // The three offered sealed decks (their warlord cards), the card list of the chosen one from its prefab, the
    // deck view's mana counters.
    static void ClosedDeckMenu()
    {
        Common();
        GameObject root = Root("ClosedDeckManager", "ClosedDeckManager", "ClosedDeckAlbumManager");
        T Child<T>(GameObject parent, string name, float x, float y) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            go.transform.localPosition = new Vector3(x, y, 0);
            if (typeof(T) == typeof(CardListItemScript))
                go.AddComponent<BoxCollider2D>();
            return go.AddComponent<T>();
        }
        var holder = Child<ClosedDeckListHolder>(root, "listHolder", 6, 3);
        holder.cardToDisplay = Child<BasicCardScript>(holder.gameObject, "cardToDisplay", -2, 0);
        var item = Child<CardListItemScript>(holder.gameObject, "cardListItemPrefab", 0, 0);
        item.yMinThreshold = -100;
        item.yMaxThreshold = 100;
        Engine.MarkPrefab(item.gameObject);
        holder.cardListItemPrefab = item.gameObject;
        holder.deckInfoMgr = Child<DeckInfoManager>(holder.gameObject, "deckInfoMgr", 0, 0);
        holder.deckInfoMgr.manaCounterArray = Enumerable.Range(0, 7).Select(i => Child<ManaCounter>(holder.deckInfoMgr.gameObject, "manaCounter" + i, i, 0)).ToArray();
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
