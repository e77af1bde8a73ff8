// Stand-in for UnityEngine (engine core): Debug, PlayerPrefs, Application, Resources, JsonUtility, SceneManagement.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        static void Write(LogType type, string text)
        {
            string prefix = type == LogType.Log ? "" : type + ": ";
            Console.WriteLine(prefix + text);
            Application.RaiseLog(text, type == LogType.Exception || type == LogType.Error ? Environment.StackTrace : "", type);
        }

        static string Str(object message) { return message == null ? "Null" : message.ToString(); }

        public static void Log(object message) { Write(LogType.Log, Str(message)); }
        public static void LogWarning(object message) { Write(LogType.Warning, Str(message)); }
        public static void LogError(object message) { Write(LogType.Error, Str(message)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.ToString()); }
    }

    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, float> floats = new Dictionary<string, float>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store store;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Store Data
        {
            get
            {
                if (store != null) return store;
                store = new Store();
                try { if (File.Exists(FilePath)) store = JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) ?? new Store(); }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs could not be read: " + e.Message); }
                return store;
            }
        }

        internal static void ClearCache() { store = null; }

        static void Remove(string key) { Data.ints.Remove(key); Data.floats.Remove(key); Data.strings.Remove(key); }
        /// <summary>
        /// Each set writes the whole file at once in this stub, while Unity keeps changes in memory
        /// until Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value ?? ""; Save(); }
        public static string GetString(string key, string defaultValue) { string v; return Data.strings.TryGetValue(key, out v) ? v : defaultValue; }
        public static void Save()
        {
            try
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
            }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs could not be saved: " + e.Message); }
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string persistent;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            var h = logMessageReceived;
            if (h != null) { try { h(condition, stackTrace, type); } catch { } }
            var ht = logMessageReceivedThreaded;
            if (ht != null) { try { ht(condition, stackTrace, type); } catch { } }
        }

        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool QuitRequested { get; private set; }
        public static event Action quitting;

        public static string persistentDataPath
        {
            get
            {
                if (persistent == null)
                {
                    var env = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DIR");
                    // This stub takes the path from the GAME_PERSISTENT_DIR environment variable
                    // or from a fixed folder under the user's home, while Unity builds it from the
                    // company and product names.
                    persistent = !string.IsNullOrEmpty(env) ? env
                        : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "FunFungusCards");
                }
                try { Directory.CreateDirectory(persistent); } catch { }
                return persistent;
            }
        }
        public static void SetPersistentDataPath(string path) { persistent = path; PlayerPrefs.ClearCache(); }
        /// <summary>
        /// This stub always reports LinuxPlayer, whatever the host, while Unity reports the
        /// platform that is actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isWebPlayer { get { return false; } }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Nothing is opened in this stub: the URL is only recorded in OpenedUrls and logged, while
        /// Unity hands it to the system's handler.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("OpenURL: " + url); }
        public static void Quit() { Quit(0); }
        /// <summary>
        /// The exit code is ignored and the process keeps running in this stub. Only QuitRequested
        /// is set, OnApplicationQuit is sent and quitting is raised, while Unity ends the player.
        /// </summary>
        public static void Quit(int exitCode)
        {
            QuitRequested = true;
            Engine.CallAll("OnApplicationQuit");
            if (quitting != null) quitting();
        }
        public static void CaptureScreenshot(string filename) { Debug.Log("CaptureScreenshot " + filename); }  // no renderer: records the file asked for
        internal static void ResetState() { QuitRequested = false; internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract) return Engine.LoadScriptable(type);
            // Nothing is read from a Resources folder in this stub. Components, GameObjects,
            // abstract types and Object give null, and other types with a parameterless
            // constructor get a blank instance named after the last path segment, while Unity
            // returns the asset stored at the path or null.
            if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type.IsAbstract || type == typeof(Object)) return null;
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = Path.GetFileName(path);
            return blank;
        }
    }

    public static class JsonUtility
    {
        class UnityResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var list = new List<MemberInfo>();
                for (var t = objectType; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                        if (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) list.Add(f);
                    }
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = true; p.Writable = true;
                if (typeof(Object).IsAssignableFrom(p.PropertyType)) p.Ignored = true;
                return p;
            }
        }

        /// <summary>
        /// Every serializer error is marked handled, so malformed JSON gives default or partly
        /// filled values here, while Unity's JsonUtility throws on invalid JSON.
        /// </summary>
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Error = (s, e) => { e.ErrorContext.Handled = true; }
        };

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return JsonConvert.DeserializeObject(json, type, settings);
        }
        internal static void Populate(string json, object target)
        {
            if (string.IsNullOrEmpty(json) || target == null) return;
            JsonConvert.PopulateObject(json, target, settings);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0 }

    public struct Scene
    {
        internal string sceneName;
        internal int index;
        internal bool valid;
        public string name { get { return sceneName; } }
        public static bool operator ==(Scene a, Scene b) { return a.sceneName == b.sceneName && a.index == b.index && a.valid == b.valid; }
        public static bool operator !=(Scene a, Scene b) { return !(a == b); }
        public override bool Equals(object o) { return o is Scene && (Scene)o == this; }
        public override int GetHashCode() { return (sceneName ?? "").GetHashCode() ^ index; }
    }

    public static class SceneManager
    {
        internal class PendingLoad { public string name; public LoadSceneMode mode; public AsyncOperation op; }

        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<string> order = new List<string>();
        static Scene active;
        internal static PendingLoad pendingLoad;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static void RegisterBuilder(string name, Action build)
        {
            if (!builders.ContainsKey(name)) order.Add(name);
            builders[name] = build;
        }
        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode); }

        static AsyncOperation Queue(string name, LoadSceneMode mode)
        {
            // Names resolve only to builders added through RegisterBuilder, not to scenes in the
            // build settings as in Unity.
            if (name == null || !builders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            pendingLoad = new PendingLoad { name = name, mode = mode, op = op };
            return op;
        }

        internal static void DoPendingLoad()
        {
            var load = pendingLoad;
            if (load == null) return;
            pendingLoad = null;
            var old = active;
            if (load.mode == LoadSceneMode.Single)
            {
                foreach (var g in new List<GameObject>(Engine.AllRoots)) if (!g.dontDestroy) Engine.DestroyNow(g);
                if (old.valid && sceneUnloaded != null) sceneUnloaded(old);
                active = new Scene { sceneName = load.name, index = order.IndexOf(load.name), valid = true };
            }
            var before = new HashSet<GameObject>(Engine.AllRoots);
            Engine.BeginDefer();
            try
            {
                try { builders[load.name](); }
                catch (Exception e) { Engine.Report(e); }
                Engine.FillRoots(new List<GameObject>(Engine.AllRoots).FindAll(g => !before.Contains(g)));
            }
            finally { Engine.EndDefer(); }
            load.op.Complete();
            var scene = new Scene { sceneName = load.name, index = order.IndexOf(load.name), valid = true };
            if (load.mode == LoadSceneMode.Single && activeSceneChanged != null) activeSceneChanged(old, active);
            if (sceneLoaded != null) sceneLoaded(scene, load.mode);
        }

        internal static void ResetState() { active = new Scene(); pendingLoad = null; }
    }
}
