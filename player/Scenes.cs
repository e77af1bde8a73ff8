/*
 * Builds each scene of the game in code when SceneManager loads it. RegisterAll maps every scene
 * name to a builder, and most builders first call Common for the camera and the objects kept
 * across scenes. Root makes an object from component type names. Child hangs a new object under an
 * owner and stores it in the same-named field of the nearest component up the hierarchy. Button
 * adds a ClickButton-family tap target on top of Child. Fields a builder leaves null are later
 * filled by Engine.FillSerializedReferences, so Unset plants destroyed objects where a field must
 * read as null.
 */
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
    /// <summary>
    /// This is the scene Start loads, and so the scene Runner begins with when no scene is named.
    /// </summary>
    public const string First = "Boot";
    /// <summary>
    /// Loaded once, when the class is first used. Root looks component names up here before any
    /// other place.
    /// </summary>
    static readonly Assembly game = Assembly.Load("Game");

    public static void RegisterAll()
    {
        // Runner.Start calls this before loading any scene. PrintCards and CheckCemetery share
        // CardPages and differ only in the manager type they pass.
        SceneManager.RegisterBuilder(First, Boot);
        SceneManager.RegisterBuilder("Intro", Intro);
        SceneManager.RegisterBuilder("LoginMenu", LoginMenu);
        SceneManager.RegisterBuilder("GameMenu", GameMenu);
        SceneManager.RegisterBuilder("Battle", Battle);
        SceneManager.RegisterBuilder("CardsMenu", CardsMenu);
        SceneManager.RegisterBuilder("DeckCreation", DeckCreation);
        SceneManager.RegisterBuilder("PreTutorial", PreTutorial);
        SceneManager.RegisterBuilder("CardTexts", CardTexts);
        SceneManager.RegisterBuilder("PrintCards", () => CardPages("PrintManager"));
        SceneManager.RegisterBuilder("CheckCemetery", () => CardPages("CheckCemeteryManager"));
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
        // Boot holds just this one object and does not call Common, so it has no camera.
        Root("DownloadObbExample", "DownloadObbExample");
    }

    static void Intro()
    {
        Common();
        // The popup goes into the LoginManager's messagePopup field and starts inactive.
        MessagePopup(Root("LoginManager", "LoginManager"));
    }

    static void LoginMenu()
    {
        Common();
        GameObject manager = Root("LoginMenuManager", "LoginMenuManager");
        // The selector's arrow buttons send to the selector itself; every other button here sends
        // to the manager.
        GameObject selector = Child(manager, "warlordSelector", "WarlordSelector");
        Button(selector, "nextButton", selector, "NextHero");
        Button(selector, "previousButton", selector, "PreviousHero");
        Button(manager, "playButton", manager, "ClickPlay");
        Child(manager, "playButtonText", "TMPro.TextMeshPro", "I2.Loc.Localize");
        Child(manager, "loginButtonGroup", "TMPro.TextMeshPro", "I2.Loc.Localize");
        Button(manager, "loginButton", manager, "ClickLogin", "ClickButtonSwitchable");
        Button(manager, "resetPasswordButton", manager, "ClickResetPassword", "ClickButtonSwitchable");
        Button(manager, "settingsButton", manager, "ClickSettings");
        // A child with no components just groups the settings buttons. It is still set into a
        // settingsGroup field if the manager declares one.
        GameObject settings = Child(manager, "settingsGroup");
        Button(settings, "musicButton", manager, "ClickMusic", "ClickButtonNavigation");
        Button(settings, "soundFxButton", manager, "ClickSoundFx", "ClickButtonNavigation");
        Button(settings, "languageButton", manager, "ClickChangeLanguage");
        LanguagesPopup(manager);
        MessagePopup(manager);
        Unset(manager.GetComponent<LoginMenuManager>(), "langPopup");  // made from langPopupPrefab by the language button
    }

    static void GameMenu()
    {
        Common();
        // Shared keeps a network manager left from an earlier scene when one is still found by
        // name, so no second one is made.
        Shared("NetworkManager", "NetworkCustomManager");
        GameObject manager = Root("GameMenuManager", "GameMenuManager", "PhotonView");
        Shade(manager, "shade");
        Shade(manager, "shadeSupreme");
        MessagePopup(manager);
        // Unset makes the tip's battleManager read as null in this menu.
        Unset(Child(manager, "smirkilTip", "SmirkilTipScript").GetComponent<SmirkilTipScript>(), "battleManager");
        Button(manager, "registerButton", manager, "ClickRegistration", "ClickButtonNavigation");
        // Several popups have an okButton or a closeButton. Child stores each one in the nearest
        // object up the hierarchy that has such a field. In the runner they are told apart by
        // path, e.g. "chooseNamePopup/okButton".
        GameObject namePopup = Child(manager, "chooseNamePopup", "PopupMenu");
        Child(namePopup, "chooseNameInstructionsText", "TMPro.TextMeshPro");
        Child(namePopup, "inputFieldUsername", "UnityEngine.UI.InputField");
        Child(namePopup, "usernameText", "TMPro.TextMeshPro");
        Button(namePopup, "okButton", manager, "ClickChooseName");
        Button(namePopup, "closeButton", manager, "ClickCloseNamePopup");
        GameObject registerPopup = Child(manager, "registerPopup", "PopupMenu");
        Child(registerPopup, "registerPopupPromoText", "TMPro.TextMeshPro", "I2.Loc.Localize");
        // Input fields and the labels that show their contents, one object per field name.
        foreach (string field in new[] { "inputFieldPassword", "inputFieldEmail" })
            Child(registerPopup, field, "UnityEngine.UI.InputField");
        foreach (string field in new[] { "passwordText", "emailText" })
            Child(registerPopup, field, "TMPro.TextMeshPro");
        Button(registerPopup, "okButton", manager, "ClickRegister");
        Button(registerPopup, "closeButton", manager, "ClickCloseRegisterPopup");
        Button(manager, "settingsButton", manager, "ClickSettings");
        GameObject settingsPopup = Child(manager, "settingsPopup", "SettingsPopup");
        Button(settingsPopup, "settingsTab", settingsPopup, "ClickSettingsTab", "ClickButtonNavigation");
        Button(settingsPopup, "inboxTab", settingsPopup, "ClickInboxTab", "ClickButtonNavigation");
        // The capital S matters: Child looks for a field named SettingsGroup, starting at the
        // settings popup.
        GameObject settings = Child(settingsPopup, "SettingsGroup");
        Button(settings, "musicButton", manager, "ClickMusic", "ClickButtonNavigation");
        Button(settings, "soundFxButton", manager, "ClickSoundFx", "ClickButtonNavigation");
        Button(settings, "notificationsButton", manager, "ClickNotifications", "ClickButtonNavigation");
        Button(settings, "languageButton", manager, "ClickChangeLanguage");
        Button(settings, "switchAccountButton", manager, "ClickRestart");
        LanguagesPopup(manager);
        Button(settings, "closeButton", manager, "ClickCloseSettingsPopup");
        Button(manager, "warlordButton", manager, "ClickChangeHero");
        GameObject chooseHero = Child(manager, "chooseHeroManager", "ChooseHeroManager");
        Button(chooseHero, "nextButton", chooseHero, "ClickNextHero");
        Button(chooseHero, "previousButton", chooseHero, "ClickPreviousHero");
        Button(chooseHero, "chooseButton", chooseHero, "ClickChosenHero");
        var menu = manager.GetComponent<GameMenuManager>();
        // The photonView is set by hand, to the PhotonView on the same object, rather than left to
        // reference filling.
        menu.photonView = menu.GetComponent<PhotonView>();
        GameObject offline = Child(manager, "offlinePopup", "OfflinePopup");
        foreach (string label in new[] { "buttonLocalizeComponent", "contentLabelLocalizeComponent" })
            Child(offline, label, "TMPro.TextMeshPro", "I2.Loc.Localize");
        Button(manager, "toggleAIBattle", manager, "ToggleAIBattle", "ClickButtonSwitchable");
        // menu: the quest popup and the finished quest's display, as the scene holds them; every popup starts closed
        GameObject questPopup = Child(manager, "questPopup", "PopupMenu");
        Child(manager, "finishedQuestPopup", "PopupMenu", "QuestCompleted");
        // This must come after the objects above and before the loops below. It fills the menu's
        // remaining references, which can make further popups and panels, and it builds the listed
        // slots.
        EventsScenery.Build(manager);
        // Inactive popups are included. Popups made by the MessagePopup helper already have an OK
        // button and are skipped.
        foreach (var popup in manager.GetComponentsInChildren<MessagePopup>(true).Where(p => p.transform.Find("okButton") == null))
            Button(popup.gameObject, "okButton", popup.gameObject, "OnOkClick");  // each message popup's OK, as the main menu's own
        // the quest popup's slots with their cancel buttons, and the slots that show a quest's progress (for 5 s) on the return from a match
        QuestSlot[] QuestSlots(GameObject parent, string name) => Enumerable.Range(1, GameStaticData.maxActiveQuests).Select(i => Child(parent, name + i, "QuestSlot").GetComponent<QuestSlot>()).ToArray();
        // One slot per active quest, numbered from 1: with maxActiveQuests = 3 they are questSlot1
        // to questSlot3.
        menu.questManager.questSlots = QuestSlots(questPopup, "questSlot");
        // Each cancel button sends CancelQuest to its own slot, not to the manager.
        foreach (QuestSlot slot in menu.questManager.questSlots) Button(slot.gameObject, "cancelQuestButton", slot.gameObject, "CancelQuest");
        menu.questProgressManager.questProgressSlots = QuestSlots(menu.questProgressManager.gameObject, "questProgressSlot");
        menu.questProgressManager.timeToOpen = 0.5f;
        menu.questProgressManager.timeToShow = 5;
        // Every PopupMenu under the manager at this point is closed; objects made after this line
        // are not affected.
        foreach (var popup in manager.GetComponentsInChildren<PopupMenu>()) popup.gameObject.SetActive(false);
        // menu2: the inbox's message rows, the balance-changes popup's card slot and OK button, the friends tab
        menu.settingsPopup.inboxMessageElements = new[] { 0, 1 }.Select(i => Child(menu.settingsPopup.InboxGroup, "inboxMessage" + i, "InboxMessageElement").GetComponent<InboxMessageElement>()).ToList();
        menu.settingsPopup.inboxMessageElements.ForEach(e => e.manager = menu.settingsPopup);
        menu.balanceChangesPopup.cardSlots = new[] { Child(menu.balanceChangesPopup.gameObject, "cardSlot0", "RebalancedCardDisplay").GetComponent<RebalancedCardDisplay>() };
        var balanceButton = menu.balanceChangesPopup.button;
        // The balance popup's button gets a localized text, sends OnOkClick to the popup, and gets
        // a collider so a tap reaches it.
        balanceButton.buttonText.gameObject.AddComponent<I2.Loc.Localize>();
        balanceButton.target = menu.balanceChangesPopup.gameObject;
        balanceButton.message = "OnOkClick";
        balanceButton.gameObject.AddComponent<BoxCollider2D>();
        var friendsTab = Child(menu.friendsPopup.gameObject, "friendsTab", "UnityEngine.UI.Toggle", "BoxCollider2D").GetComponent<UnityEngine.UI.Toggle>();
        // The listener ignores the new value and passes the tab itself, so DisplayFriends runs on
        // every change, on or off.
        friendsTab.onValueChanged.AddListener(on => menu.friendsPopup.DisplayFriends(friendsTab));
        // The achievements toggles are private fields that reference filling has already set. Tab
        // reads the field again each time a listener fires.
        UnityEngine.UI.Toggle Tab(string field) => (UnityEngine.UI.Toggle)typeof(AchievementsPopup).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(menu.achievementsPopup);
        Tab("leaderboardToggle").onValueChanged.AddListener(on => menu.achievementsPopup.ToogleLeaderboardsTab(Tab("leaderboardToggle")));
        Tab("previousLeaderboardToggle").onValueChanged.AddListener(on => menu.achievementsPopup.TooglePreviousLeaderboardsTab(Tab("previousLeaderboardToggle")));
        // newRequestAlert must already exist as a direct child of the friends popup, because Find
        // does not search deeper.
        Child(menu.friendsPopup.transform.Find("newRequestAlert").gameObject, "requestCounter", "TMPro.TextMeshProUGUI");
        // The inbox rows and the card slot were made after EventsScenery.Build filled references,
        // so their references are filled here, last.
        foreach (var c in menu.settingsPopup.inboxMessageElements.Select(e => (Component)e).Concat(menu.balanceChangesPopup.cardSlots)) Engine.FillSerializedReferences(c.gameObject);
    }

    static void Battle()
    {
        Common();
        Shared("NetworkManager", "NetworkCustomManager");
        GameObject root = Root("BattleManager", "BattleManager", "BattleNetworkManager", "BattleCommsManager", "PhotonView");
        var manager = root.GetComponent<BattleManager>();
        // The card prefab: a card with its renderers, texts and collider.
        var card = new GameObject("cardPrefab");
        // The prefab is parented under the root, so the passes below also fill its references.
        card.transform.SetParent(root.transform);
        Engine.MarkPrefab(card);
        card.AddComponent<CardScript>();
        card.AddComponent<BoxCollider2D>();
        manager.cardPrefab = card;
        // The scene's objects at every depth, and its slot arrays (mana gems, cemetery slots...) filled.
        var done = new HashSet<object>();
        // Filling references can create new children, and so can the slot arrays, so the walk
        // repeats. An object made in one pass is filled in the next, and objects first made in the
        // fourth pass stay unfilled.
        for (int pass = 0; pass < 4; pass++)
        {
            // A snapshot is taken because the loop adds children while it runs.
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true).ToList())
            {
                // done makes sure each object's references are filled only once, however many
                // passes see it.
                if (done.Add(t))
                    Engine.FillSerializedReferences(t.gameObject);
                foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
                    foreach (FieldInfo f in mb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    {
                        // Only public array fields holding an empty array are handled. A null
                        // value is not an Array and is skipped. Once set, an array is no longer
                        // empty, so later passes leave it alone.
                        if (!f.FieldType.IsArray || !(f.GetValue(mb) is Array a) || a.Length > 0)
                            continue;
                        Type e = f.FieldType.GetElementType();
                        // Element types must be concrete components so that AddComponent can make
                        // them.
                        if (!typeof(Component).IsAssignableFrom(e) || e.IsAbstract)
                            continue;
                        // Ten mana slots, five of every other kind.
                        int count = f.Name == "manaSlots" ? 10 : 5;
                        Array slots = Array.CreateInstance(e, count);
                        for (int i = 0; i < count; i++)
                        {
                            var slot = new GameObject(f.Name + i);
                            slot.transform.SetParent(t);
                            // Slots stack downward under their owner: manaSlots3 sits at local (0,
                            // -3, 0). A Transform array gets the slot objects' own transforms.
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
                // A field is skipped if its type is neither GameObject nor Component, or if it
                // already holds a live Unity object. So only empty object fields get a prefab.
                if (!typeof(GameObject).IsAssignableFrom(f.FieldType) && !typeof(Component).IsAssignableFrom(f.FieldType) || f.GetValue(asset) as UnityEngine.Object)
                    continue;
                var prefab = new GameObject(f.Name);
                prefab.transform.SetParent(root.transform);
                Engine.MarkPrefab(prefab);
                if (f.FieldType == typeof(GameObject))
                {
                    // A GameObject field gets a prefab carrying both renderers; a component field
                    // gets a prefab holding just that component.
                    prefab.AddComponent<SpriteRenderer>(); // what the battle reads of an effect: its sprite or its particles
                    prefab.AddComponent<ParticleSystemRenderer>();
                }
                f.SetValue(asset, f.FieldType == typeof(GameObject) ? (object)prefab : prefab.AddComponent(f.FieldType));
            }
        // No card is in the scene before the battle makes its own (a card field is set when the battle starts).
        foreach (CardScript unset in root.GetComponentsInChildren<CardScript>(true))
            if (unset.gameObject != card)
                unset.gameObject.SetActive(false);
        // Each side's own objects: the player's below, the opponent's above.
        manager.playerManager.isPlayer = manager.playerHand.isPlayer = manager.playerDeck.isPlayer = true;
        // The chained assignment above marks the player's manager, hand and deck as the player's
        // side. The reconnect popup starts hidden.
        manager.reconnectPopup.gameObject.SetActive(false);
        // The settings popup holds its buttons (those of a battle and those of the tutorial), the chat popup its mute, the
        // disconnect popup its texts.
        manager.settingsNormalButtons.transform.SetParent(manager.settingsPopup.transform);
        // Buttons and texts made by reference filling are moved under their popups. They then show
        // and hide with those popups, and their runner paths go through the popup.
        manager.settingsTutorialButtons.transform.SetParent(manager.settingsPopup.transform);
        manager.musicButton.transform.SetParent(manager.settingsNormalButtons.transform);
        manager.soundFXButton.transform.SetParent(manager.settingsNormalButtons.transform);
        foreach (var button in new Component[] { manager.musicButtonTutorial, manager.soundFXButtonTutorial, manager.skipTutorialButton, manager.loginTutorialButton })
            button.transform.SetParent(manager.settingsTutorialButtons.transform);
        manager.muteChatButton.transform.SetParent(manager.chatPopup.transform);
        manager.disconnectText.transform.SetParent(manager.disconnectPopup.transform);
        manager.disconnectTimerText.transform.SetParent(manager.disconnectPopup.transform);
        // Button looks for an exitButton field from settingsNormalButtons upward. A tap sends
        // ClickExitBattle to the root.
        Button(manager.settingsNormalButtons, "exitButton", root, "ClickExitBattle");
        // Hands sit at y ±6.5 and decks at (8, ±3), mirrored across the centre line.
        manager.playerHand.transform.position = new Vector3(0, -6.5f, 0);
        manager.enemyHand.transform.position = new Vector3(0, 6.5f, 0);
        manager.playerDeck.transform.position = new Vector3(8, -3, 0);
        manager.enemyDeck.transform.position = new Vector3(8, 3, 0);
        foreach (var side in new[] { manager.playerMinionManager, manager.enemyMinionManager })
        {
            // Three minion slots on each side of the centre, at x ±2.2, ±4.4 and ±6.6, on y -1.7
            // for the player and 1.7 for the enemy.
            float y = side == manager.playerMinionManager ? -1.7f : 1.7f;
            side.rightSlotPos = new[] { new Vector2(2.2f, y), new Vector2(4.4f, y), new Vector2(6.6f, y) };
            side.leftSlotPos = new[] { new Vector2(-2.2f, y), new Vector2(-4.4f, y), new Vector2(-6.6f, y) };
        }
        BattleCommsManager comms = root.GetComponent<BattleCommsManager>();
        comms.photonView = comms.GetComponent<PhotonView>();
        // This needs the PlayerDataManager that Common made or kept, because it reads that
        // manager's tutorial stages.
        TutorialLessons(root);
    }

    // The album (a page of card slots on the left), the deck list and the card list of a deck on the right (x >= 3,
    // where album cards are dropped), army tabs; list items are made from their prefabs.
    static void CardsMenu()
    {
        Common();
        // The root carries both managers that the album and deck views send to.
        GameObject root = Root("CardsMenuManager", "CardsMenuManager", "CardAlbumManager");
        T Child<T>(GameObject parent, string name, float x, float y) where T : Component
        {
            var go = new GameObject(name);
            // Tappable types get their BoxCollider2D before T is added.
            if (typeof(T) == typeof(AlbumCard) || typeof(T) == typeof(ArmyListItem) || typeof(T) == typeof(CardListItemScript) || typeof(ClickButtonNavigation).IsAssignableFrom(typeof(T)) || typeof(T) == typeof(ClickButton))
                go.AddComponent<BoxCollider2D>();
            go.transform.SetParent(parent.transform);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }
        var album = root.GetComponent<CardAlbumManager>();
        // Eight slots in two rows of four, at x = -6 + 2·(i % 4) and y = 2 - 3·(i / 4), so slot 5
        // sits at (-4, -1).
        album.cardSlots = Enumerable.Range(0, 8).Select(i => Child<AlbumCard>(root, "albumCard" + i, -6 + 2 * (i % 4), 2 - 3 * (i / 4))).ToArray();
        root.GetComponent<CardsMenuManager>().bigCardDisplay = Child<BasicCardScript>(root, "bigCardDisplay", 0, 0);
        var holder = Child<CardListHolder>(root, "cardListHolder", 6, 3);
        holder.cardToDisplay = Child<BasicCardScript>(holder.gameObject, "cardToDisplay", -2, 0);
        // Both list-item prefabs get thresholds of ±100, are marked as prefabs, and are stored by
        // reflection in the holder's public field of the same name.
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
        // Seven mana counters in a row, at x = 0 to 6.
        holder.deckInfoMgr.manaCounterArray = Enumerable.Range(0, 7).Select(i => Child<ManaCounter>(holder.deckInfoMgr.gameObject, "manaCounter" + i, i, 0)).ToArray();
        var decks = Child<DeckListManager>(root, "deckListManager", 6, 0);
        // Four deck headers stacked at y = 0, -1, -2 and -3.
        decks.deckSlots = Enumerable.Range(0, 4).Select(i => Child<DeckHeaderScript>(decks.gameObject, "deckSlot" + i, 0, -i)).ToArray();
        B Button<B>(GameObject parent, string name, GameObject target, string message) where B : ClickButtonNavigation
        {
            var button = Child<B>(parent, name, 0, -4);
            button.target = target;
            button.message = message;
            return button;
        }
        // The page buttons are plain ClickButtons sending to the root. The album stores their
        // GameObjects, not the components.
        foreach (string name in new[] { "nextButton", "previousButton" })
        {
            var button = Child<ClickButton>(root, name, 0, -4);
            button.target = root;
            button.message = name == "nextButton" ? "ClickNextPage" : "ClickPreviousPage";
            typeof(CardAlbumManager).GetField(name).SetValue(album, button.gameObject);
        }
        album.filterButton = Button<ClickButtonSwitchable>(root, "filterButton", root, "ClickOpenFilters");
        album.seeAllCardsButton = Button<ClickToggleNavigation>(root, "seeAllCardsButton", root, "ToggleOwnedCards");
        holder.deckFullViewButton = Button<ClickToggleNavigation>(holder.gameObject, "deckFullViewButton", holder.gameObject, "ClickDeckFullView");
        var armies = Child<ArmyListManager>(root, "armyListManager", -6, 4);
        // Four army items; each one's param is its index, 0 to 3, which is passed with ClickArmy
        // to the army list.
        armies.armySlots = Enumerable.Range(0, 4).Select(i => Child<ArmyListItem>(armies.gameObject, "army" + i, i, 0)).ToArray();
        foreach (var army in armies.armySlots)
        {
            army.target = armies.gameObject;
            army.message = "ClickArmy";
            army.param = Array.IndexOf(armies.armySlots, army);
        }
    }

    // The editor's deck maker: card and deck lists of toggles (from their prefabs), dropdowns (showing the chosen
    // option in their caption text) and input fields wired to the manager as the scene's events were.
    static void DeckCreation()
    {
        Common();
        GameObject root = Root("MenuDeckCreation", "MenuDeckCreation");
        var manager = root.GetComponent<MenuDeckCreation>();
        // Field makes a child and stores its component in the manager's private field of the same
        // name, so every name used must match a private field of MenuDeckCreation.
        T Field<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(root.transform);
            var c = go.AddComponent<T>();
            typeof(MenuDeckCreation).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(manager, c);
            if (c is UnityEngine.UI.Dropdown)
                Child(go, "m_CaptionText", "UI.Text");
            return c;
        }
        var cardGroup = Field<UnityEngine.UI.ToggleGroup>("cardListToggleGroup");
        var deckGroup = Field<UnityEngine.UI.ToggleGroup>("deckToggleGroup");
        Engine.MarkPrefab(Field<DeckCreationCardItem>("cardListItemPrefab").gameObject);
        Engine.MarkPrefab(Field<DeckCreationDeckItem>("deckItemPrefab").gameObject);
        // Each item prefab gets a Toggle in its list's group, so the card items and the deck items
        // are grouped separately.
        root.transform.Find("cardListItemPrefab").gameObject.AddComponent<UnityEngine.UI.Toggle>().group = cardGroup;
        root.transform.Find("deckItemPrefab").gameObject.AddComponent<UnityEngine.UI.Toggle>().group = deckGroup;
        // The army filter starts with the single option All, so "type armyFilter All" in the
        // runner selects index 0.
        Field<UnityEngine.UI.Dropdown>("armyFilter").options.Add(new UnityEngine.UI.Dropdown.OptionData("All"));
        root.transform.Find("armyFilter").GetComponent<UnityEngine.UI.Dropdown>().onValueChanged.AddListener(manager.OnArmyFilteredChanged);
        Field<UnityEngine.UI.Dropdown>("existingDecks").onValueChanged.AddListener(manager.OnExistingDeckSelected);
        Field<UnityEngine.UI.Dropdown>("abilities").onValueChanged.AddListener(manager.OnAbilitySelected);
        // The input fields act when editing ends and do not use the passed text. Runner.Type sets
        // the text and then raises onEndEdit.
        Field<UnityEngine.UI.InputField>("cardNameFilter").onEndEdit.AddListener(text => manager.FilterCards());
        Field<UnityEngine.UI.InputField>("renameDeckInputField").onEndEdit.AddListener(text => manager.RenameCurrentDeck());
        Field<UnityEngine.UI.InputField>("heroAttackField").onEndEdit.AddListener(text => manager.ChangeHeroAttack());
        Field<UnityEngine.UI.InputField>("heroLifeField").onEndEdit.AddListener(text => manager.ChangeHeroLife());
        Field<UnityEngine.UI.InputField>("heroManaField").onEndEdit.AddListener(text => manager.ChangeHeroMana());
    }

    // Scenes played by opening them, as DeckCreation: the cut scene before the tutorial (its shade, music, two
    // characters and their texts filled by the engine), and the writer of the card texts for translation.
    static void PreTutorial()
    {
        Common();
        Root("PreTutorialManager", "PreTutorialManager");
    }

    static void CardTexts()
    {
        // There is no Common call here, so this scene has no camera and no shared objects.
        Root("GetCardTexts", "GetCardTexts");
    }

    // The scenes that page through the whole card collection on the album's card slots and capture each page
    // (PrintManager, CheckCemeteryManager): a page of card slots with no album manager behind them, and for
    // CheckCemetery the cemetery image of each slot's card.
    static void CardPages(string managerType)
    {
        GameObject root = Root(managerType, managerType);
        // The same eight-slot grid as the album in CardsMenu.
        var slots = Enumerable.Range(0, 8).Select(i => Child(root, "albumCard" + i, "AlbumCard").GetComponent<AlbumCard>()).ToArray();
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i].transform.localPosition = new Vector3(-6 + 2 * (i % 4), 2 - 3 * (i / 4), 0);
            // No album manager stands behind these slots, so each slot's manager reads as null.
            Unset(slots[i], "manager");
        }
        Component manager = root.GetComponent(managerType);
        // The public cardSlots field is set by reflection, because the manager type is known only
        // by name.
        manager.GetType().GetField("cardSlots").SetValue(manager, slots);
        if (manager is CheckCemeteryManager cemetery)
            cemetery.cardCemeteryImages = slots.Select(s => Child(s.gameObject, "cemeteryImage", "SpriteRenderer").GetComponent<SpriteRenderer>()).ToArray();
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
            // The collider is added before the component, for list items and for every navigation
            // button.
            if (typeof(T) == typeof(CardListItemScript) || typeof(ClickButtonNavigation).IsAssignableFrom(typeof(T)))
                go.AddComponent<BoxCollider2D>();
            return go.AddComponent<T>();
        }
        B Button<B>(GameObject parent, string name, GameObject target, string message) where B : ClickButtonNavigation
        {
            var button = Child<B>(parent, name, 0, -4);
            button.target = target;
            button.message = message;
            // Every button name here must also be a public field of ClosedDeckManager, which
            // receives the button.
            typeof(ClosedDeckManager).GetField(name).SetValue(root.GetComponent<ClosedDeckManager>(), button);
            return button;
        }
        var holder = Child<ClosedDeckListHolder>(root, "listHolder", 6, 3);
        // Three deck buttons, closedDeck1 to closedDeck3, sending ClickDeck1 to ClickDeck3.
        for (int i = 1; i <= 3; i++)
            Button<ClickButtonNavigation>(root, "closedDeck" + i, root, "ClickDeck" + i);
        Button<ClickButtonNavigation>(root, "chooseDeckButton", root, "ClickChooseDeck");
        // The see-deck button is stored both in ClosedDeckManager.seeDeckButton and in the
        // holder's deckFullViewButton. It sends ClickDeckInfo to the holder.
        holder.deckFullViewButton = Button<ClickToggleNavigation>(root, "seeDeckButton", holder.gameObject, "ClickDeckInfo");
        holder.cardToDisplay = Child<BasicCardScript>(holder.gameObject, "cardToDisplay", -2, 0);
        var item = Child<CardListItemScript>(holder.gameObject, "cardListItemPrefab", 0, 0);
        item.yMinThreshold = -100;
        item.yMaxThreshold = 100;
        Engine.MarkPrefab(item.gameObject);
        holder.cardListItemPrefab = item.gameObject;
        holder.deckInfoMgr = Child<DeckInfoManager>(holder.gameObject, "deckInfoMgr", 0, 0);
        holder.deckInfoMgr.manaCounterArray = Enumerable.Range(0, 7).Select(i => Child<ManaCounter>(holder.deckInfoMgr.gameObject, "manaCounter" + i, i, 0)).ToArray();
        // The warlord cards show the decks; no album here (their manager stays an inactive stand-in).
        var manager = root.GetComponent<ClosedDeckManager>();
        var noAlbum = new GameObject("noAlbum");
        noAlbum.transform.SetParent(root.transform);
        // The object is made inactive before the manager is added, and the warlord cards point at
        // that manager on the inactive object.
        noAlbum.SetActive(false);
        var albumManager = noAlbum.AddComponent<CardsMenuManager>();
        foreach (string name in new[] { "deckWarlordCard1", "deckWarlordCard2", "deckWarlordCard3", "deckWarlordReview" })
        {
            var card = Child<AlbumCard>(root, name, 0, 0);
            card.manager = albumManager;
            typeof(ClosedDeckManager).GetField(name).SetValue(manager, card);
        }
    }

    static void ShopMenu()
    {
        Common();
        GameObject shopObject = Root("ShopManager", "ShopManager");
        var shop = shopObject.GetComponent<ShopManager>();
        // This Child sets the world position and fills no field; the shop's references are
        // assigned by hand below.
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
            // Confirmation popups start inactive.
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
            // Plain ClickButtons also get a pressedSpriteLight child with a sprite; NavButton adds
            // no such child.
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

        // The counter is a second root, not a child of the shop.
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
            // Three slots, named from 1 (shopItemSlot1 to shopItemSlot3), at x = -3, 0 and 3.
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
            // Both box selectors send ClickBoxSelect to the shop and are told apart by param 0 or
            // 1.
            boxes.boxSelectorSlots[i].param = i;
        }

        var packs = Root("PackToOpenManager", "PackToOpenManager").GetComponent<PackToOpenManager>();
        // One pack slot for each of packBoxSize, at x = i - 5.
        packs.packToOpenSlots = new PackToOpen[GameStaticData.packBoxSize];
        for (int i = 0; i < packs.packToOpenSlots.Length; i++)
            packs.packToOpenSlots[i] = Tappable<PackToOpen>(packs.gameObject, "pack" + i, i - 5, -3);

        var newCards = Root("NewCardsManager", "NewCardsManager").GetComponent<NewCardsManager>();
        // Five new-card slots at x = -4, -2, 0, 2 and 4.
        newCards.newCardSlots = new NewCardBought[5];
        for (int i = 0; i < newCards.newCardSlots.Length; i++)
            newCards.newCardSlots[i] = Tappable<NewCardBought>(newCards.gameObject, "newCard" + i, 2 * i - 4, 0);
    }

    static void PostTutorial()
    {
        Common();
        Root("PostTutorialManager", "PostTutorialManager");
    }

    // The tutorial's lesson board in "Battle": a lesson item a tutorial stage, and the play button that starts the next.
    static void TutorialLessons(GameObject battle)
    {
        TutorialLesson lesson = battle.GetComponent<BattleManager>().tutorialLesson;
        // The board's play button gets a ClickButton and a collider, and sends
        // ClickPlayNextTutorial to the battle root.
        ClickButton play = lesson.playButton.AddComponent<ClickButton>();
        play.target = battle;
        play.message = "ClickPlayNextTutorial";
        lesson.playButton.AddComponent<BoxCollider2D>();
        // One lesson item per tutorial stage of the PlayerDataManager found by name; a stage named
        // Intro, say, gives lesson_Intro.
        foreach (TutorialStage stage in GameObject.Find("PlayerDataManager").GetComponent<PlayerDataManager>().tutorialStages)
        {
            GameObject item = Root("lesson_" + stage.name, "TutorialLessonItem");
            // The item is made as a root, then moved under the board keeping its local values. It
            // is marked as a prefab and filled before being added to lessonGroups.
            item.transform.SetParent(lesson.transform, false);
            Engine.MarkPrefab(item);
            Engine.FillSerializedReferences(item);
            lesson.lessonGroups.Add(item.GetComponent<TutorialLessonItem>());
        }
    }

    // What every scene holds: its camera, and the objects that the game keeps across scenes (DontDestroyOnLoad)
    // or finds by name, made only where none is left from an earlier scene.
    static void Common()
    {
        // The resolution manager and the camera are made anew in every scene; only the two Shared
        // objects carry over.
        Root("ResolutionManager", "ResolutionManager");
        GameObject camera = Root("Main Camera", "Camera", "AudioListener", "CamResAdapter");
        // The MainCamera tag makes this the camera that Camera.main returns.
        camera.tag = "MainCamera";
        camera.GetComponent<CamResAdapter>().sceneCams = new[] { camera.GetComponent<Camera>() };
        Shared("PlayerDataManager", "PlayerDataManager");
        Shared("BlockingOverlay", "BlockingOverlay");
    }

    // A Shade with its sprite, set into the owner's field; the popups of the scene share the first one.
    static GameObject Shade(GameObject owner, string field)
    {
        GameObject shade = Child(owner, field, "Shade");
        Child(shade, "shade", "SpriteRenderer");
        return shade;
    }

    // A reference that the scene leaves unset: the engine fills only null fields, so the field gets a destroyed
    // object of its type, which the game sees as null.
    static void Unset(Component owner, string field)
    {
        // The field must be public. The holder is made inactive before the component is added and
        // is destroyed right after, so it never shows in the scene while the field keeps the dead
        // reference.
        FieldInfo f = owner.GetType().GetField(field);
        var holder = new GameObject(field);
        holder.SetActive(false);
        f.SetValue(owner, holder.AddComponent(f.FieldType));
        UnityEngine.Object.DestroyImmediate(holder);
    }

    // The language popup prefab of the owner (langPopupPrefab): a button for each language and a close button.
    static GameObject LanguagesPopup(GameObject owner)
    {
        GameObject languages = Child(owner, "langPopupPrefab", "LanguagesPopup");
        var langButtons = languages.GetComponent<LanguagesPopup>().langButtons = new List<ClickButtonNavigationSwitchableInt>();
        // Two language buttons, param 0 and 1, each sending ClickChangeLanguage to the popup.
        for (int i = 0; i < 2; i++)
        {
            GameObject b = Button(languages, "language" + i, languages, "ClickChangeLanguage", "ClickButtonNavigationSwitchableInt");
            b.GetComponent<ClickButtonNavigationSwitchableInt>().param = i;
            langButtons.Add(b.GetComponent<ClickButtonNavigationSwitchableInt>());
        }
        Button(languages, "closeButton", languages, "ClickClosePopup");
        return languages;
    }

    // The game's message popup, as a child set into the owner's messagePopup field, with its OK button.
    static GameObject MessagePopup(GameObject owner)
    {
        GameObject popup = Child(owner, "messagePopup", "MessagePopup");
        // OK sends OnOkClick to the popup itself, and the popup starts hidden.
        Button(popup, "okButton", popup, "OnOkClick");
        popup.SetActive(false);
        return popup;
    }

    // A child object carrying the named components, set into the field of that name on the nearest component up from
    // the owner that has one (the object itself or its component of the field's type), as the scene would set it; a
    // "...Prefab" child is a prefab.
    static GameObject Child(GameObject owner, string field, params string[] components)
    {
        GameObject child = Root(field, components);
        // Passing false keeps the child's local position at zero under the owner.
        child.transform.SetParent(owner.transform, false);
        bool set = false;
        // The search stops at the first object, the owner or an ancestor, where some component has
        // the field. It sets the field on every such component there, and private fields count
        // too.
        for (Transform t = owner.transform; t != null && !set; t = t.parent)
            foreach (Component c in t.GetComponents<MonoBehaviour>())
            {
                FieldInfo f = c.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f == null)
                    continue;
                // A GameObject field gets the child. Any other field gets the child's component of
                // that type, or null when the child lacks one.
                f.SetValue(c, f.FieldType == typeof(GameObject) ? child : (object)child.GetComponent(f.FieldType));
                set = true;
            }
        // Names such as langPopupPrefab or cardListItemPrefab mark the child as a prefab.
        if (field.EndsWith("Prefab"))
            Engine.MarkPrefab(child);
        return child;
    }

    // A button of the ClickButton family (set into the owner's field of that name, if any): a tap sends the message
    // to the target; its text carries a Localize.
    static GameObject Button(GameObject owner, string name, GameObject target, string message, string type = "ClickButton")
    {
        // The collider lets a tap land on the button. type names any ClickButton-family class that
        // has public target and message fields.
        GameObject button = Child(owner, name, type, "BoxCollider2D");
        Component click = button.GetComponent(type);
        click.GetType().GetField("target").SetValue(click, target);
        click.GetType().GetField("message").SetValue(click, message);
        FieldInfo text = click.GetType().GetField("buttonText");
        // A text child is made only for classes that declare buttonText, and Child then stores it
        // in that field.
        if (text != null)
            Child(button, "buttonText", "TMPro.TextMeshPro", "I2.Loc.Localize");
        return button;
    }

    static GameObject Shared(string name, params string[] components)
    {
        // Reuses an object of that name left from an earlier scene and found by GameObject.Find;
        // otherwise a fresh root is made.
        return GameObject.Find(name) ?? Root(name, components);
    }

    // A root object carrying the named components (game classes or engine ones).
    public static GameObject Root(string name, params string[] components)
    {
        var go = new GameObject(name);
        foreach (string typeName in components)
        {
            // Names are looked up first in the Game assembly, then as UnityEngine.<name> in the
            // engine's assembly, then through StandInAssets. Components are added in the order
            // listed.
            Type type = game.GetType(typeName) ?? typeof(Component).Assembly.GetType("UnityEngine." + typeName)
                ?? StandInAssets.FindType(typeName);
            go.AddComponent(type);
        }
        return go;
    }
}
