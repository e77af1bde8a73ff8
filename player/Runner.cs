/*
 * Runs the game's scenes without the Unity player loop. Start registers the scene builders, may
 * switch the network off from GAME_NETWORK, loads the first or a named scene, then runs frames
 * until the engine reports idle. Execute splits one command line and turns it into simulated input
 * or a message on an object that FindObject locates. It then runs frames again until the engine is
 * idle or MaxSecondsPerCommand of game time have passed. Lookups and the screen listing walk the
 * active objects depth-first from Engine.AllRoots and read each component's string text property.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

// Does the Unity player's part: runs frames and carries out the typed commands of README.md.
public class Runner
{
    /// <summary>
    /// This bounds, in Time.time seconds, the frames run after a command. If the engine is still
    /// busy at that point, the command simply returns, with no error.
    /// </summary>
    public const float MaxSecondsPerCommand = 5f;
    readonly TextWriter output;

    public Runner(TextWriter output)
    {
        this.output = output;
    }

    // Builds the first scene, or the named one as Unity plays an opened scene.
    public void Start(string scene = null)
    {
        Scenes.RegisterAll();
        // Only the exact value "off" counts. It is applied before the first scene is built, so
        // that scene's startup code already sees no network.
        if (Environment.GetEnvironmentVariable("GAME_NETWORK") == "off")
            SetNetwork(false);
        if (scene == null)
            Scenes.Start();
        else
            UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        RunUntilIdle(MaxSecondsPerCommand);
    }

    public void RunUntilIdle(float maxSeconds)
    {
        // At least one frame always runs, even when the engine is already idle, so input queued by
        // a command is processed. The deadline holds only as far as frames move Time.time forward.
        float end = Time.time + maxSeconds;
        Engine.RunFrame();
        while (!Engine.IsIdle && Time.time < end && !Application.QuitRequested)
        {
            Engine.RunFrame();
        }
    }

    public void RunFor(float seconds)
    {
        float end = Time.time + seconds;
        // There is no idle check here: frames run until game time has advanced by the given
        // seconds, and zero or a negative value runs no frame.
        while (Time.time < end && !Application.QuitRequested)
        {
            Engine.RunFrame();
        }
    }

    // Carries out one command line; false once the player should stop.
    public bool Execute(string line)
    {
        // The line splits into at most three words: the command, an object name and the untouched
        // rest. So "type inputFieldUsername John Smith" keeps "John Smith" whole. Click and drag
        // reread the full line because their object names may hold spaces.
        string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return true;
        }
        switch (words[0])
        {
            case "quit":
                Application.Quit();
                return false;
            case "wait":
                // The value is parsed with the invariant culture, so "wait 0.5" is half a second
                // in any locale. The result is false if the game quit during the wait.
                RunFor(float.Parse(words[1], CultureInfo.InvariantCulture));
                return !Application.QuitRequested;
            case "screen":
                PrintScreen();
                return true;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                break;
            case "click":
                // Everything after "click " is the name, so paths and [TEXT] filters with spaces
                // work, e.g. "click okButton[Play now]".
                Click(Require(new[] { "click", line.Trim().Substring(6).Trim() }));
                break;
            case "drag":
                // drag NAME X Y, or drag NAME onto TARGET (the target object's position)
                string dragged = line.Trim().Substring(5).Trim();
                // For "drag card onto slot 2", onto = 4, the target is "slot 2" and the dragged
                // object is "card". The drag ends at the target's world position.
                int onto = dragged.IndexOf(" onto ");
                if (onto > 0)
                {
                    Vector3 to = Require(new[] { "drag", dragged.Substring(onto + 6).Trim() }).transform.position;
                    Drag(Require(new[] { "drag", dragged.Substring(0, onto) }), to.x, to.y);
                    break;
                }
                // Otherwise the last two tokens are the coordinates and the rest is the name:
                // "drag my card 3 -1.5" moves "my card" to (3, -1.5).
                string[] xy = dragged.Split(' ');
                Drag(Require(new[] { "drag", string.Join(" ", xy.Take(xy.Length - 2)) }), float.Parse(xy[xy.Length - 2], CultureInfo.InvariantCulture), float.Parse(xy[xy.Length - 1], CultureInfo.InvariantCulture));
                break;
            case "send":
                // The rest splits into a message and at most one argument: "send ShopManager
                // ClickBoxSelect 1" sends ClickBoxSelect with the int 1.
                string[] rest = words.Length > 2 ? words[2].Split(' ', 2) : new string[0];
                GameObject target = Require(words);
                if (rest.Length > 1)
                    target.SendMessage(rest[0], ParseArgument(rest[1]));
                else
                    target.SendMessage(rest[0]);
                break;
            case "type":
                Type(Require(words), words.Length > 2 ? words[2] : "");
                break;
            case "network":
                SetNetwork(words[1] == "on");
                break;
            default:
                output.WriteLine("unknown command: " + words[0]);
                return true;
        }
        // Every input command ends here: frames run until the engine is idle or the time bound
        // passes. False is returned if the game asked to quit.
        RunUntilIdle(MaxSecondsPerCommand);
        return !Application.QuitRequested;
    }

    // The device loses or regains its network: the match server (reachability) and the game's server alike.
    static void SetNetwork(bool on)
    {
        // Reachability and the PlayFab layer's Offline flag are switched together, so both report
        // the same state.
        Application.internetReachability = on ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        PlayFab.PlayFabStandIn.Offline = !on;
    }

    static object ParseArgument(string text)
    {
        int i;
        // Only whole numbers become ints: "-3" gives -3, while "1.5" or "on" stay strings.
        if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
            return i;
        return text;
    }

    GameObject Require(string[] words)
    {
        // words[1] is the object name. A missing or inactive object throws, which the caller
        // prints as an error line while the session goes on.
        GameObject go = words.Length > 1 ? FindObject(words[1]) : null;
        if (go == null)
        {
            throw new ArgumentException("no active object named " + (words.Length > 1 ? words[1] : "(none)"));
        }
        return go;
    }

    // Finds an active object by name or by a path of names (Parent/Child), searching the whole scene.
    // The last name may end in [TEXT]: the object of that name that shows TEXT (itself or a child), e.g. one card of many.
    public static GameObject FindObject(string path)
    {
        string shown = null;
        int open = path.IndexOf('[');
        // The check open > 0 keeps a name that starts with [ as plain text. For
        // "albumCard[Goblin]", open = 9, shown takes 17 - 9 - 2 = 6 characters ("Goblin") and path
        // becomes "albumCard".
        if (open > 0 && path.EndsWith("]"))
        {
            shown = path.Substring(open + 1, path.Length - open - 2);
            path = path.Substring(0, open);
        }
        string[] parts = path.Split('/');
        // The first match in the walk wins. Roots come in Engine.AllRoots order and each parent
        // comes before its children, so among duplicates the earliest one is returned.
        foreach (Transform t in AllActive())
        {
            if (t.name != parts[parts.Length - 1])
                continue;
            // TEXT must equal one shown text exactly, with newlines already turned into spaces, on
            // the object or on any object below it.
            if (shown != null && !t.GetComponentsInChildren<Transform>().Any(c => ShownTexts(c.gameObject).Contains(shown)))
                continue;
            Transform p = t;
            bool match = true;
            // The earlier names must be the direct parents, in order, but the path need not start
            // at a root. "messagePopup/okButton" matches any okButton whose parent is a
            // messagePopup.
            for (int i = parts.Length - 2; i >= 0 && match; i--)
            {
                p = p.parent;
                match = p != null && p.name == parts[i];
            }
            if (match)
                return t.gameObject;
        }
        return null;
    }

    public static IEnumerable<Transform> AllActive()
    {
        // Roots and children are pushed in reverse so they pop in their own order. Only activeSelf
        // is checked, but an inactive object's children are never pushed, so everything yielded is
        // active in the hierarchy.
        var stack = new Stack<Transform>(Engine.AllRoots.Where(r => r != null && r.activeSelf).Select(r => r.transform).Reverse());
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            yield return t;
            for (int i = t.childCount - 1; i >= 0; i--)
            {
                Transform c = t.GetChild(i);
                if (c.gameObject.activeSelf)
                    stack.Push(c);
            }
        }
    }

    // A tap on the object: the engine sends the OnMouse messages to it, as to the collider under the pointer.
    void Click(GameObject go)
    {
        // The press and the release each get their own frame, so handlers see the button go down
        // and then up.
        Input.SetPointerTarget(go);
        Input.SetMousePosition(go.transform.position);
        Input.PressMouse(0);
        Engine.RunFrame();
        Input.ReleaseMouse(0);
        Engine.RunFrame();
        Input.SetPointerTarget(null);
        // After the frames, UI events are raised as well: any onClick event on the object's
        // components, and a pointer click on a Toggle. The null checks skip both if the object is
        // gone.
        if (go != null)
            InvokeEvent(go, "onClick");
        if (go != null && go.GetComponent<UnityEngine.UI.Toggle>() != null)
            UnityEngine.EventSystems.ExecuteEvents.Execute(go, new UnityEngine.EventSystems.PointerEventData(null), UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
    }

    void Drag(GameObject go, float x, float y)
    {
        Vector3 start = go.transform.position;
        Input.SetPointerTarget(go);
        Input.SetMousePosition(start);
        Input.PressMouse(0);
        Engine.RunFrame();
        // Ten even steps follow the press frame, each with its own frame, and then a release
        // frame, twelve frames in all. From (0,0) to (5,0) the pointer passes 0.5, 1.0, and so on
        // up to 5.0, keeping the start's z.
        const int steps = 10;
        for (int i = 1; i <= steps; i++)
        {
            Input.SetMousePosition(Vector3.Lerp(start, new Vector3(x, y, start.z), i / (float)steps));
            Engine.RunFrame();
        }
        Input.ReleaseMouse(0);
        Engine.RunFrame();
        Input.SetPointerTarget(null);
    }

    // Fills the first component of the object that has a text and an onEndEdit event (InputField, TMP_InputField).
    void Type(GameObject go, string text)
    {
        var dropdown = go.GetComponent<UnityEngine.UI.Dropdown>();
        if (dropdown != null)
        {
            // A dropdown picks the option whose text matches exactly; FindIndex gives -1 when none
            // does.
            dropdown.value = dropdown.options.FindIndex(o => o.text == text);
            return;
        }
        foreach (Component c in go.GetComponents<Component>())
        {
            PropertyInfo prop = c.GetType().GetProperty("text");
            // Only a component with a text property and a public onEndEdit field is filled.
            // onEndEdit is then raised with the text on every component of the object that has
            // one.
            if (prop == null || c.GetType().GetField("onEndEdit") == null)
                continue;
            prop.SetValue(c, text);
            InvokeEvent(go, "onEndEdit", text);
            return;
        }
        throw new ArgumentException(go.name + " has no input field");
    }

    static void InvokeEvent(GameObject go, string eventName, params object[] args)
    {
        foreach (Component c in go.GetComponents<Component>())
        {
            // A field is tried before a property of the same name. Invoke is looked up by the
            // arguments' runtime types, so a string argument matches UnityEvent<string>.Invoke.
            // Components whose event has another signature are skipped.
            object ev = c.GetType().GetField(eventName)?.GetValue(c) ?? c.GetType().GetProperty(eventName)?.GetValue(c);
            ev?.GetType().GetMethod("Invoke", args.Select(a => a.GetType()).ToArray())?.Invoke(ev, args);
        }
    }

    // Prints the active objects of the scene with the texts they show.
    public void PrintScreen()
    {
        output.WriteLine("== scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        foreach (Transform t in AllActive())
        {
            string shown = string.Join(" | ", ShownTexts(t.gameObject));
            // Root objects are always listed, others only when they show text. A root Menu with a
            // child title showing Play prints "Menu" and then "Menu/title: Play".
            if (shown.Length > 0 || t.parent == null)
                output.WriteLine(Path(t) + (shown.Length > 0 ? ": " + shown : ""));
        }
    }

    public static IEnumerable<string> ShownTexts(GameObject go)
    {
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Behaviour b && !b.enabled)
                continue;
            // Only a property named text of type string is read. Empty texts are dropped and
            // newlines become spaces, which keeps each listing on one line and gives the form that
            // FindObject's [TEXT] compares against.
            object value = c.GetType().GetProperty("text", typeof(string))?.GetValue(c);
            if (value is string s && s.Length > 0)
                yield return s.Replace("\n", " ");
        }
    }

    public static string Path(Transform t)
    {
        return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
    }
}
