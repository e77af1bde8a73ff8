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
        GameObject shopObject = Root("ShopManager", "ShopManager");
        var shop = shopObject.GetComponent<ShopManager>();
        GameObject Child(GameObject parent, string name, float x = 0, float y = 0)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            go.transform.position = new Vector3(x, y, 0);
            return go;
        }
        T Popup<T>(GameObject parent, string name) where T : ConfirmationPopup
        {
            GameObject go = Child(parent, name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }
        T Tappable<T>(GameObject parent, string name, float x, float y) where T : Component
        {
            GameObject go = Child(parent, name, x, y);
            go.AddComponent<BoxCollider2D>();
            return go.AddComponent<T>();
        }
        T Button<T>(GameObject parent, string name, GameObject target, string message) where T : ClickButton
        {
            var b = Child(parent, name).AddComponent<T>();
            b.gameObject.AddComponent<BoxCollider2D>();
            b.pressedSpriteLight = Child(b.gameObject, "pressedSpriteLight");
            b.pressedSpriteLight.AddComponent<SpriteRenderer>();
            b.target = target;
            b.message = message;
            return b;
        }
        T NavButton<T>(GameObject parent, string name, GameObject target, string message) where T : ClickButtonNavigation
        {
            var b = Child(parent, name).AddComponent<T>();
            b.gameObject.AddComponent<BoxCollider2D>();
            b.target = target;
            b.message = message;
            return b;
        }
        Button<ClickButton>(shopObject, "backButton", shopObject, "ClickBack");
        Button<ClickButton>(shopObject, "boxInfoButton", shopObject, "ClickBoxInfo");
        shop.arrowRight = Button<ClickButtonFlashing>(shopObject, "arrowRight", shopObject, "ClickArrowRight");
        shop.arrowLeft = Button<ClickButtonFlashing>(shopObject, "arrowLeft", shopObject, "ClickArrowLeft");
        shop.newBox = NavButton<NewBoxScript>(shopObject, "newBox", shopObject, "ClickNewBox");
        shop.shareButton = NavButton<ClickButtonNavigation>(shopObject, "shareButton", shopObject, "ShareBoosterCards");
        shop.errorPopup = Popup<ErrorPopup>(shopObject, "errorPopup");

        GameObject counterObject = Root("ShopCounterManager", "ShopCounterManager");
        var counter = counterObject.GetComponent<ShopCounterManager>();
        counter.gemsCategoryButton = Button<ClickButton>(counterObject, "gemsCategoryButton", counterObject, "ClickGemsCategory");
        counter.boosterCategoryButton = Button<ClickButton>(counterObject, "boosterCategoryButton", counterObject, "ClickBoosterCategory");
        counter.dailyDealButton = Button<ClickButton>(counterObject, "dailyDealButton", counterObject, "ClickDailyCategory");
        counter.promoCodesButton = Button<ClickButton>(counterObject, "promoCodesButton", counterObject, "ClickPromoCodes");
        counter.specialDeal1Button = NavButton<ClickButtonNavigationSwitchable>(counterObject, "specialDeal1Button", counterObject, "ClickSpecial1Category");
        counter.specialDeal2Button = NavButton<ClickButtonNavigationSwitchable>(counterObject, "specialDeal2Button", counterObject, "ClickSpecial2Category");
        counter.purchaseConfirmationPopup = Popup<ConfirmationPopup>(counterObject, "purchaseConfirmationPopup");
        counter.cardReceivedPopup = Popup<ConfirmationPopup>(counterObject, "cardReceivedPopup");
        counter.cardReceived = Child(counterObject, "cardReceived").AddComponent<AlbumCard>();
        GameObject noAlbum = Child(counterObject, "noAlbum");
        noAlbum.SetActive(false);
        counter.cardReceived.manager = noAlbum.AddComponent<CardsMenuManager>();
        var slots = new ShopItemButton[3];
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = Tappable<ShopItemButton>(counterObject, "shopItemSlot" + (i + 1), 3 * i - 3, -2);
            GameObject slot = slots[i].gameObject;
            slots[i].buyButton = NavButton<BuyButtonScript>(slot, "buyButton", slot, "ClickBuy");
            slots[i].individualCardDisplay = Child(slot, "individualCardDisplay").AddComponent<BasicCardScript>();
        }
        counter.shopItemSlot1 = slots[0];
        counter.shopItemSlot2 = slots[1];
        counter.shopItemSlot3 = slots[2];

        var boxes = Root("BoxSelectorManager", "BoxSelectorManager").GetComponent<BoxSelectorManager>();
        boxes.boxSelectorSlots = new BoxSelector[2];
        for (int i = 0; i < boxes.boxSelectorSlots.Length; i++)
        {
            boxes.boxSelectorSlots[i] = NavButton<BoxSelector>(boxes.gameObject, "box" + i, shopObject, "ClickBoxSelect");
            boxes.boxSelectorSlots[i].param = i;
        }

        var packs = Root("PackToOpenManager", "PackToOpenManager").GetComponent<PackToOpenManager>();
        packs.packToOpenSlots = new PackToOpen[GameStaticData.packBoxSize];
        for (int i = 0; i < packs.packToOpenSlots.Length; i++)
            packs.packToOpenSlots[i] = Tappable<PackToOpen>(packs.gameObject, "pack" + i, i - 5, -3);

        var newCards = Root("NewCardsManager", "NewCardsManager").GetComponent<NewCardsManager>();
        newCards.newCardSlots = new NewCardBought[5];
        for (int i = 0; i < newCards.newCardSlots.Length; i++)
            newCards.newCardSlots[i] = Tappable<NewCardBought>(newCards.gameObject, "newCard" + i, 2 * i - 4, 0);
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
