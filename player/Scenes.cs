using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

// The scenes of the game, built as Unity would load them: root objects with the game's own managers,
// references between them set as the scene had them; the engine stand-in fills the rest.
public static class Scenes
{
    public const string First = "Boot";
    static readonly Assembly game = Assembly.Load("Game");

    // Root objects of each scene: object name, then the game components it carries.
    static readonly Dictionary<string, string[][]> layout = new Dictionary<string, string[][]>
    {
        { First, new[] { new[] { "DownloadObbExample", "DownloadObbExample" } } },
        { "Intro", new[] { Shared.PlayerData, Shared.Overlay, new[] { "LoginManager", "LoginManager" }, new[] { "MessagePopup", "MessagePopup" } } },
        { "LoginMenu", new[] { Shared.PlayerData, Shared.Overlay, new[] { "LoginMenuManager", "LoginMenuManager" } } },
        { "GameMenu", new[] { Shared.PlayerData, Shared.Overlay, Shared.Network, new[] { "GameMenuManager", "GameMenuManager" } } },
        { "Battle", new[] { Shared.PlayerData, Shared.Overlay, Shared.Network, new[] { "BattleManager", "BattleManager" } } },
        { "CardsMenu", new[] { Shared.PlayerData, Shared.Overlay, new[] { "CardsMenuManager", "CardsMenuManager", "CardAlbumManager" } } },
        { "DeckCreation", new[] { Shared.PlayerData, Shared.Overlay, new[] { "MenuDeckCreation", "MenuDeckCreation" } } },
        { "ClosedDeckMenu", new[] { Shared.PlayerData, Shared.Overlay, new[] { "ClosedDeckManager", "ClosedDeckManager" } } },
        { "ShopMenu", new[] { Shared.PlayerData, Shared.Overlay, new[] { "ShopManager", "ShopManager" } } },
        { "PostTutorial", new[] { Shared.PlayerData, Shared.Overlay, new[] { "PostTutorialManager", "PostTutorialManager" } } },
    };

    // Objects that the game keeps across scenes (DontDestroyOnLoad) or finds by name; made only where none is left.
    static class Shared
    {
        public static readonly string[] PlayerData = { "PlayerDataManager", "PlayerDataManager" };
        public static readonly string[] Overlay = { "BlockingOverlay", "BlockingOverlay" };
        public static readonly string[] Network = { "NetworkManager", "NetworkCustomManager" };
    }

    public static void RegisterAll()
    {
        foreach (string name in layout.Keys)
        {
            string sceneName = name;
            SceneManager.RegisterBuilder(sceneName, () => Build(sceneName));
        }
    }

    public static void Boot()
    {
        SceneManager.LoadScene(First);
    }

    static void Build(string sceneName)
    {
        var made = new List<GameObject>();
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<AudioListener>();
        made.Add(camera);
        foreach (string[] root in layout[sceneName])
        {
            if (GameObject.Find(root[0]) != null)
                continue;
            var go = new GameObject(root[0]);
            foreach (string typeName in root.Skip(1))
            {
                Type type = game.GetType(typeName) ?? throw new InvalidOperationException("no game class " + typeName);
                go.AddComponent(type);
            }
            made.Add(go);
        }
        Wire(made);
    }

    // Points each unset reference of the new roots' components at the one root component of that type, if there is one.
    static void Wire(List<GameObject> made)
    {
        List<Component> roots = Engine.AllRoots.Where(r => r != null).SelectMany(r => r.GetComponents<Component>()).ToList();
        foreach (Component c in made.SelectMany(m => m.GetComponents<Component>()))
        {
            for (Type t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(Component).IsAssignableFrom(f.FieldType) || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
                        continue;
                    if (f.GetValue(c) as Component != null)
                        continue;
                    List<Component> candidates = roots.Where(r => f.FieldType.IsInstanceOfType(r) && r != c).ToList();
                    if (candidates.Count == 1)
                        f.SetValue(c, candidates[0]);
                }
            }
        }
    }
}
