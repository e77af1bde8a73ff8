// Stand-in for the Unity player loop (engine core): Engine host (frames, lifecycle, coroutines, Invoke, destroy, Instantiate, scene references).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> roots = new List<GameObject>();
        internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Action> posted = new List<Action>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static int deferDepth;
        static readonly List<MonoBehaviour> pending = new List<MonoBehaviour>();
        static readonly Dictionary<Type, ScriptableObject> scriptables = new Dictionary<Type, ScriptableObject>();
        static string dataPath;

        public static event Action Tick;
        public static List<Func<bool>> BusyChecks = new List<Func<bool>>();
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void Post(Action a)
        {
            lock (posted) posted.Add(a);
        }

        public static IEnumerable<GameObject> AllRoots
        {
            get { foreach (var g in roots.ToArray()) if (!g.destroyed) yield return g; }
        }

        public static bool IsIdle
        {
            get
            {
                lock (posted) if (posted.Count > 0) return false;
                if (SceneManager.pendingLoad != null || destroyQueue.Count > 0) return false;
                foreach (var r in routines) if (!r.done && RoutineAlive(r)) return false;
                foreach (var i in invokes) if (!i.cancelled && !i.owner.destroyed) return false;
                foreach (var b in BusyChecks.ToArray()) if (b()) return false;
                return true;
            }
        }

        public static string DataPath
        {
            get
            {
                if (dataPath != null) return dataPath;
                var env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (!string.IsNullOrEmpty(env)) return dataPath = env;
                foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                {
                    for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "data")) && Directory.Exists(Path.Combine(d.FullName, "src")))
                            return dataPath = Path.Combine(d.FullName, "data");
                }
                return dataPath = Path.Combine(Directory.GetCurrentDirectory(), "data");
            }
            set { dataPath = value; }
        }

        /// <summary>
        /// Each call stands for one frame, and FixedUpdate runs exactly once per call, before
        /// Update, whereas Unity runs FixedUpdate on its own fixed timestep, zero or more times per
        /// rendered frame.
        /// </summary>
        public static void RunFrame()
        {
            Time.Advance();
            Input.BeginFrame();
            List<Action> todo;
            lock (posted) { todo = new List<Action>(posted); posted.Clear(); }
            foreach (var a in todo) Guard(a);
            SceneManager.DoPendingLoad();
            MouseMessages();
            foreach (var mb in behaviours.ToArray())
                if (!mb.started && mb.awoken && mb.isActiveAndEnabled) { mb.started = true; CallLifecycle(mb, "Start"); }
            CallAll("FixedUpdate");
            CallAll("Update");
            RunRoutines(false);
            RunInvokes();
            if (Tick != null) Guard(Tick);
            CallAll("LateUpdate");
            RunRoutines(true);
            RunDestroyQueue();
            behaviours.RemoveAll(b => b.destroyed);
            routines.RemoveAll(r => r.done);
            invokes.RemoveAll(i => i.cancelled);
            Input.EndFrame();
        }

        public static void Reset()
        {
            foreach (var g in AllObjects(true)) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
            foreach (var so in scriptables.Values) so.destroyed = true;
            roots.Clear(); behaviours.Clear(); routines.Clear(); invokes.Clear(); destroyQueue.Clear(); pending.Clear();
            scriptables.Clear(); Errors.Clear();
            lock (posted) posted.Clear();
            deferDepth = 0;
            hover = null; pressed = null;
            shared = null;
            Application.OpenedUrls.Clear();
            Application.ResetState();
            Time.ResetClock();
            Input.ResetState();
            PlayerPrefs.ClearCache();
            SceneManager.ResetState();
            StandInAssets.Reset();
        }

        internal static int IndexOfRef<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++) if (ReferenceEquals(list[i], item)) return i;
            return -1;
        }

        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = IndexOfRef(list, item);
            if (i >= 0) list.RemoveAt(i);
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Report(e); }
        }

        /// <summary>
        /// Unity only logs exceptions thrown from script callbacks; this also keeps each one in
        /// Errors, unwrapped from any TargetInvocationException, until Reset clears the list.
        /// </summary>
        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Errors.Add(e);
            Debug.LogException(e);
        }

        // ---- reflection calls ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo FindMethod(Type type, string name, int args)
        {
            var key = (type, name, args);
            MethodInfo m;
            if (methodCache.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                foreach (var mi in t.GetMethods(AnyInstance))
                    if (mi.Name == name && mi.GetParameters().Length == args && !mi.IsGenericMethodDefinition) { m = mi; break; }
            methodCache[key] = m;
            return m;
        }

        internal static void CallLifecycle(object target, string name)
        {
            var m = FindMethod(target.GetType(), name, 0);
            if (m == null) return;
            try
            {
                var result = m.Invoke(target, null) as IEnumerator;
                var mb = target as MonoBehaviour;
                if (result != null && mb != null) StartCoroutine(mb, result, null);
            }
            catch (Exception e) { Report(e); }
        }

        internal static object CallMethod(object target, string name, object value, bool withValue)
        {
            MethodInfo m = null;
            if (withValue && value != null) m = FindMethod(target.GetType(), name, 1);
            if (m == null) m = FindMethod(target.GetType(), name, 0);
            if (m == null && withValue) m = FindMethod(target.GetType(), name, 1);
            if (m == null) return null;
            object[] args = m.GetParameters().Length == 0 ? null : new[] { ConvertArg(value, m.GetParameters()[0].ParameterType) };
            try { return m.Invoke(target, args); }
            catch (Exception e) { Report(e); return null; }
        }

        static object ConvertArg(object value, Type t)
        {
            if (value == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t.IsInstanceOfType(value)) return value;
            try { return t.IsEnum ? Enum.ToObject(t, value) : Convert.ChangeType(value, t, System.Globalization.CultureInfo.InvariantCulture); }
            catch { return value; }
        }

        internal static bool SendTo(GameObject g, string methodName, object value)
        {
            if (g == null || g.destroyed || !g.activeInHierarchy) return false;
            bool any = false;
            foreach (var c in g.components.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour)) continue;
                var m = FindMethod(c.GetType(), methodName, 1) ?? FindMethod(c.GetType(), methodName, 0);
                if (m == null) continue;
                any = true;
                object[] args = m.GetParameters().Length == 0 ? null : new[] { ConvertArg(value, m.GetParameters()[0].ParameterType) };
                try
                {
                    var result = m.Invoke(c, args) as IEnumerator;
                    if (result != null) StartCoroutine((MonoBehaviour)c, result, null);
                }
                catch (Exception e) { Report(e); }
            }
            return any;
        }

        internal static void CallAll(string name)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.isActiveAndEnabled && FindMethod(mb.GetType(), name, 0) != null) CallLifecycle(mb, name);
        }

        // ---- lifecycle ----
        internal static void Activate(MonoBehaviour mb)
        {
            if (deferDepth > 0) { pending.Add(mb); return; }
            AwakeAndEnable(mb);
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.go.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; CallLifecycle(mb, "Awake"); }
            if (mb.enabledFlag && !mb.enableCalled && !mb.destroyed && mb.go.activeInHierarchy) { mb.enableCalled = true; CallLifecycle(mb, "OnEnable"); }
        }

        internal static void BeginDefer() { deferDepth++; }
        internal static void EndDefer()
        {
            if (--deferDepth > 0) return;
            deferDepth = 0;
            while (pending.Count > 0)
            {
                var list = new List<MonoBehaviour>(pending);
                pending.Clear();
                foreach (var mb in list)
                    if (!mb.destroyed && !mb.awoken && mb.go.activeInHierarchy) { mb.awoken = true; CallLifecycle(mb, "Awake"); }
                foreach (var mb in list) AwakeAndEnable(mb);
            }
        }

        internal static void ActivationChanged(GameObject g, bool now)
        {
            var list = new List<MonoBehaviour>();
            CollectActiveBehaviours(g, list);
            if (now) { foreach (var mb in list) Activate(mb); return; }
            foreach (var mb in list)
            {
                StopCoroutines(mb, r => true);
                if (mb.enableCalled) { mb.enableCalled = false; CallLifecycle(mb, "OnDisable"); }
            }
        }

        static void CollectActiveBehaviours(GameObject g, List<MonoBehaviour> list)
        {
            foreach (var c in g.components) if (c is MonoBehaviour && !c.destroyed) list.Add((MonoBehaviour)c);
            foreach (var t in g.transformComponent.children) if (t.go.active) CollectActiveBehaviours(t.go, list);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.go.activeInHierarchy) return;
            if (mb.enabledFlag) Activate(mb);
            else if (mb.enableCalled) { mb.enableCalled = false; CallLifecycle(mb, "OnDisable"); }
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj, float t) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

        static void RunDestroyQueue()
        {
            var due = destroyQueue.FindAll(p => p.Value <= Time.time);
            destroyQueue.RemoveAll(p => p.Value <= Time.time);
            foreach (var p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null || obj.destroyed) return;
            var g = obj as GameObject;
            if (g != null)
            {
                var all = new List<GameObject>();
                CollectTree(g, all);
                if (g.activeInHierarchy)
                    foreach (var x in all)
                        foreach (var c in x.components.ToArray())
                        {
                            var mb = c as MonoBehaviour;
                            if (mb != null && mb.enableCalled) { mb.enableCalled = false; CallLifecycle(mb, "OnDisable"); }
                        }
                foreach (var x in all)
                    foreach (var c in x.components.ToArray())
                    {
                        var mb = c as MonoBehaviour;
                        if (mb != null && mb.awoken && !mb.destroyed) CallLifecycle(mb, "OnDestroy");
                    }
                foreach (var x in all)
                {
                    x.destroyed = true;
                    foreach (var c in x.components) { c.destroyed = true; if (c is MonoBehaviour) Forget((MonoBehaviour)c); }
                }
                var p = g.transformComponent.parentTransform;
                if (p != null) RemoveRef(p.children, g.transformComponent);
                else RemoveRef(roots, g);
                Input.Forget(g);
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
                var mb = comp as MonoBehaviour;
                if (mb != null)
                {
                    if (mb.enableCalled) { mb.enableCalled = false; CallLifecycle(mb, "OnDisable"); }
                    if (mb.awoken) CallLifecycle(mb, "OnDestroy");
                    Forget(mb);
                }
                comp.destroyed = true;
                if (!ReferenceEquals(comp.go, null)) RemoveRef(comp.go.components, comp);
                return;
            }
            CallLifecycle(obj, "OnDisable");
            CallLifecycle(obj, "OnDestroy");
            obj.destroyed = true;
        }

        static void Forget(MonoBehaviour mb)
        {
            foreach (var r in routines) if (r.owner == (object)mb) r.done = true;
            foreach (var i in invokes) if (i.owner == (object)mb) i.cancelled = true;
        }

        static void CollectTree(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (var t in g.transformComponent.children) CollectTree(t.go, all);
        }

        // ---- finding ----
        internal static IEnumerable<GameObject> AllObjects(bool includeInactive)
        {
            var list = new List<GameObject>();
            foreach (var r in roots.ToArray()) Walk(r, includeInactive, list);
            return list;
        }

        static void Walk(GameObject g, bool includeInactive, List<GameObject> list)
        {
            if (g.destroyed || (!includeInactive && !g.active)) return;
            list.Add(g);
            foreach (var t in g.transformComponent.children) Walk(t.go, includeInactive, list);
        }

        /// <summary>
        /// ScriptableObjects are searched only among the one-per-type instances that LoadScriptable
        /// has cached, while Unity's search returns every loaded instance of the type.
        /// </summary>
        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            var result = new List<Object>();
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                foreach (var so in scriptables.Values) if (type.IsInstanceOfType(so) && !so.destroyed) result.Add(so);
                return result;
            }
            foreach (var g in AllObjects(includeInactive))
            {
                if (type.IsInstanceOfType(g)) result.Add(g);
                foreach (var c in g.components)
                    if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour) || ((Behaviour)c).enabledFlag)) result.Add(c);
            }
            return result;
        }

        internal static GameObject FindByName(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (var g in AllObjects(false)) if (g.objectName == name) return g;
                return null;
            }
            bool rootOnly = name.StartsWith("/");
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var g in AllObjects(false))
            {
                if (g.objectName != parts[0] || (rootOnly && g.transformComponent.parentTransform != null)) continue;
                var t = parts.Length > 1 ? g.transformComponent.Find(parts[1]) : g.transformComponent;
                if (t != null && t.go.activeInHierarchy) return t.go;
            }
            return null;
        }

        // ---- coroutines ----
        internal static bool RoutineAlive(Routine r)
        {
            return !r.owner.destroyed && r.owner.go != null && r.owner.go.activeInHierarchy;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, methodName = methodName };
            r.handle = new Coroutine { routine = r };
            r.stack.Push(routine);
            routines.Add(r);
            Step(r);
            return r.handle;
        }

        static void Step(Routine r)
        {
            while (!r.done)
            {
                if (!RoutineAlive(r)) { r.done = true; return; }
                var top = r.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); r.done = true; return; }
                if (r.done) return;
                if (!moved)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0) r.done = true;
                    continue;
                }
                object cur = top.Current;
                r.wait = cur;
                r.waitFrame = Time.frameCount;
                if (cur is WaitForSeconds) r.waitUntil = Time.time + ((WaitForSeconds)cur).seconds;
                else if (cur is IEnumerator && !(cur is CustomYieldInstruction)) { r.stack.Push((IEnumerator)cur); continue; }
                return;
            }
        }

        static bool Ready(Routine r)
        {
            object w = r.wait;
            bool later = Time.frameCount > r.waitFrame;
            if (w == null) return later;
            if (w is WaitForEndOfFrame) return false;
            if (w is WaitForSeconds) return later && Time.time >= r.waitUntil - 1e-5f;
            if (w is CustomYieldInstruction) return later && !((CustomYieldInstruction)w).keepWaiting;
            if (w is Coroutine) { var o = ((Coroutine)w).routine; return o == null || o.done; }
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return later;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (var r in routines.ToArray())
            {
                if (r.done) continue;
                if (!RoutineAlive(r)) { r.done = true; continue; }
                if (endOfFrame ? r.wait is WaitForEndOfFrame : Ready(r)) Step(r);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Routine, bool> match)
        {
            foreach (var r in routines) if (r.owner == (object)owner && !r.done && match(r)) r.done = true;
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, name = name, due = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string name)
        {
            foreach (var i in invokes) if (i.owner == (object)owner && (name == null || i.name == name)) i.cancelled = true;
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.cancelled || i.due > Time.time + 1e-5f) continue;
                if (i.owner.destroyed) { i.cancelled = true; continue; }
                if (i.repeat > 0) i.due += i.repeat; else i.cancelled = true;
                CallMethod(i.owner, i.name, null, false);
            }
        }

        // ---- mouse ----
        static Collider2D hover, pressed;

        /// <summary>
        /// Only Collider2D hits raise the OnMouse messages here. The hit comes from the GameObject
        /// in Input.pointerTarget when that is set, or otherwise from Physics2D.TopmostAt at the
        /// mouse's world point. Unity raises the same messages for 3D colliders too.
        /// </summary>
        static void MouseMessages()
        {
            var cam = Camera.main;
            Vector3 world = cam != null ? cam.ScreenToWorldPoint(Input.mousePosition) : Input.mousePosition;
            Collider2D hit;
            var target = Input.pointerTarget;
            if (!ReferenceEquals(target, null))
            {
                hit = null;
                if (!target.destroyed && target.activeInHierarchy)
                    foreach (var c in target.components)
                        if (c is Collider2D && ((Collider2D)c).enabledFlag) { hit = (Collider2D)c; break; }
            }
            else hit = Physics2D.TopmostAt(world);
            if (hit != hover)
            {
                if (hover != null) SendMouse(hover, "OnMouseExit");
                hover = hit;
                if (hover != null) SendMouse(hover, "OnMouseEnter");
            }
            else if (hover != null) SendMouse(hover, "OnMouseOver");
            if (Input.GetMouseButtonDown(0))
            {
                pressed = hover;
                if (pressed != null) SendMouse(pressed, "OnMouseDown");
            }
            else if (pressed != null && Input.GetMouseButton(0)) SendMouse(pressed, "OnMouseDrag");
            if (Input.GetMouseButtonUp(0) && pressed != null)
            {
                var p = pressed;
                pressed = null;
                SendMouse(p, "OnMouseUp");
                if (p == hover) SendMouse(p, "OnMouseUpAsButton");
            }
        }

        static void SendMouse(Collider2D c, string name)
        {
            if (c == null || c.gameObject == null) return;
            foreach (var comp in c.gameObject.components.ToArray())
            {
                var mb = comp as MonoBehaviour;
                if (mb != null && mb.isActiveAndEnabled && FindMethod(mb.GetType(), name, 0) != null) CallLifecycle(mb, name);
            }
        }

        // ---- Instantiate ----
        static readonly HashSet<Type> coreTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject), typeof(GameObject) };

        internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).go : null);
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.objectName = original.objectName + "(Clone)";
                copy.hideFlags = original.hideFlags;
                if (copy is ScriptableObject) { CallLifecycle(copy, "Awake"); CallLifecycle(copy, "OnEnable"); }
                return copy;
            }
            BeginDefer();
            GameObject clone;
            try
            {
                var pairs = new List<KeyValuePair<Component, Component>>();
                clone = CloneTree(srcGo, null, map, pairs);
                foreach (var p in pairs) CopyFields(p.Key, p.Value, map, 0);
                clone.objectName = srcGo.objectName + "(Clone)";
                var t = clone.transformComponent;
                var st = srcGo.transformComponent;
                if (parent != null) t.SetParentRaw(parent);
                if (pos.HasValue) { t.position = pos.Value; t.rotation = rot.Value; }
                else if (parent == null || worldStays)
                {
                    t.position = st.position; t.rotation = st.rotation;
                    if (parent != null)
                    {
                        Vector3 ps = parent.lossyScale, ws = st.lossyScale;
                        t.localScale = new Vector3(ps.x != 0 ? ws.x / ps.x : ws.x, ps.y != 0 ? ws.y / ps.y : ws.y, ps.z != 0 ? ws.z / ps.z : ws.z);
                    }
                }
            }
            finally { EndDefer(); }
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(src.objectName);
            // A clone of a root marked by MarkPrefab comes out active even though the template
            // itself is inactive; Unity's Instantiate gives a clone the source's active state.
            g.active = src.active || (parent == null && src.fillPrefab);
            g.tag = src.tag; g.layer = src.layer; g.hideFlags = src.hideFlags;
            if (parent != null) g.transformComponent.SetParentRaw(parent);
            map[src] = g;
            var st = src.transformComponent;
            if (st.GetType() != typeof(Transform)) g.AddComponent(st.GetType());
            var t = g.transformComponent;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            map[st] = t;
            pairs.Add(new KeyValuePair<Component, Component>(st, t));
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.hideFlags = c.hideFlags;
                if (c is Behaviour) ((Behaviour)copy).enabledFlag = ((Behaviour)c).enabledFlag;
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
                g.AttachComponent(copy);
            }
            foreach (var child in st.children) CloneTree(child.go, t, map, pairs);
            return g;
        }

        internal static bool IsStubType(Type t) { return t.Assembly == typeof(Engine).Assembly; }

        internal static List<FieldInfo> SerializedFields(Type type)
        {
            var list = new List<FieldInfo>();
            for (var t = type; t != null && !coreTypes.Contains(t) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(AnyInstance))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (IsStubType(t)) { list.Add(f); continue; }
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null && f.GetCustomAttribute<SerializeReference>() == null) continue;
                    if (IsSerializableType(f.FieldType)) list.Add(f);
                }
            return list;
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsGenericType || t.IsAbstract || t.IsInterface) return false;
            if (IsStubType(t)) return true;
            return t.IsSerializable && !t.Assembly.FullName.StartsWith("System") && !t.Assembly.FullName.StartsWith("mscorlib") && !t.Assembly.FullName.StartsWith("Newtonsoft");
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                object v = f.GetValue(src);
                f.SetValue(dst, CopyValue(v, map, depth));
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            var type = v.GetType();
            if (type.IsValueType) return v;
            if (depth > 10) return v;
            if (v is Array)
            {
                var a = (Array)v;
                var na = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (!IsSerializableType(type)) return v;
            if (map.TryGetValue(v, out mapped)) return mapped;
            object copy;
            try { copy = Activator.CreateInstance(type, true); }
            catch { copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
            map[v] = copy;
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        // ---- scene references ----
        static List<Component> shared;

        /// <summary>
        /// Unity fills serialized fields from saved scene and asset data. Here, each null field
        /// that SerializedFields lists on a non-stub MonoBehaviour under root is made up instead:
        /// an empty string, array or list, a new child object, a component shared from the scene,
        /// or a ScriptableObject from LoadScriptable. Fields that already hold a value are kept.
        /// </summary>
        public static void FillSerializedReferences(GameObject root)
        {
            if (root == null) return;
            FillRoots(new List<GameObject> { root });
        }

        internal static void FillRoots(List<GameObject> newRoots)
        {
            BeginDefer();
            var outer = shared;
            try
            {
                if (outer == null)
                {
                    shared = new List<Component>();
                    foreach (var g in AllObjects(true))
                        if (!InPrefab(g)) foreach (var c in g.components) if (Shareable(c.GetType())) shared.Add(c);
                }
                foreach (var root in newRoots) if (!root.destroyed) FillTree(root, 0, InPrefab(root));
            }
            finally { shared = outer; EndDefer(); }
        }

        public static void MarkPrefab(GameObject template)
        {
            if (template == null) return;
            template.SetActive(false);
            template.fillPrefab = true;
        }

        static bool Shareable(Type t) { return typeof(MonoBehaviour).IsAssignableFrom(t) && !IsStubType(t) || t == typeof(Camera); }

        // A component that the scene holds for every field that names it: a root's (a manager), one of the owner's own or
        // its parents', or the one named after the field (the popups' shade); any other belongs to a field of its own.
        static bool SharedWith(Component c, GameObject owner, string fieldName)
        {
            var parent = c.go.transformComponent.parentTransform;
            for (var t = owner.transformComponent; t != null; t = t.parentTransform)
                if (t.go == c.go || t == parent && c.go.objectName == fieldName) return true;
            return parent == null;
        }

        static bool InPrefab(GameObject g)
        {
            for (var t = g.transformComponent; t != null; t = t.parentTransform) if (t.go.fillPrefab) return true;
            return false;
        }

        static void FillTree(GameObject root, int depth, bool inPrefab)
        {
            foreach (var mb in root.GetComponentsInChildren<MonoBehaviour>(true))
                if (!IsStubType(mb.GetType())) { StandInAssets.ApplySceneValues(mb); FillFields(mb, mb.go, depth, 0, inPrefab); }
        }

        static void FillFields(object target, GameObject owner, int depth, int plainDepth, bool inPrefab)
        {
            var used = new List<object> { target };
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (IsStubType(f.DeclaringType)) continue;
                if (target is ScriptableObject && f.FieldType.IsInstanceOfType(target)) continue; // an asset's optional link to another of its kind
                object v = f.GetValue(target);
                if (v != null) { used.Add(v); continue; }
                object made = MakeValue(f.FieldType, f.Name, owner, depth, plainDepth, inPrefab, used);
                if (made != null) { f.SetValue(target, made); used.Add(made); }
            }
        }

        static object MakeValue(Type ft, string fieldName, GameObject owner, int depth, int plainDepth, bool inPrefab, List<object> used)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            // A field whose name contains "prefab", for example enemyPrefab, gets a new inactive
            // child marked as a prefab. It never gets a shared scene component or the owner's own
            // collider.
            bool prefab = fieldName.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (ft == typeof(GameObject)) return owner == null ? null : NewChild(owner, fieldName, prefab);
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (owner == null) return null;
                if (ft == typeof(Transform)) return NewChild(owner, fieldName, prefab).transform;
                if (ft.IsAbstract || coreTypes.Contains(ft)) return null;
                if (typeof(Collider2D).IsAssignableFrom(ft) && !prefab)
                {
                    var own = owner.GetComponent(ft);
                    if (own != null && used.IndexOf(own) < 0) return own;
                    if (owner.GetComponent<Collider2D>() == null)
                        foreach (var c in owner.components) if (c is MonoBehaviour && HasMouseHandler(c.GetType())) return owner.AddComponent(ft);
                }
                if (!prefab && shared != null && Shareable(ft))
                    foreach (var c in shared)
                        if (ft.IsInstanceOfType(c) && !c.destroyed && used.IndexOf(c) < 0 && SharedWith(c, owner, fieldName)) return inPrefab ? null : c;
                if (depth > 2 && !IsStubType(ft)) return null;  // past depth 2 only engine parts (a shade's sprite)
                var child = NewChild(owner, fieldName, prefab);
                var comp = child.AddComponent(ft);
                // A made-up component that has an OnMouse method gets a BoxCollider2D, so that
                // MouseMessages can hit it; in Unity no collider is added for it, and one has to
                // be present in the scene data.
                if (child.GetComponent<Collider2D>() == null && HasMouseHandler(ft)) child.AddComponent<BoxCollider2D>();
                bool childInPrefab = inPrefab || prefab;
                FillTree(child, depth + 1, childInPrefab);
                return comp;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(ft)) return ft.IsAbstract ? null : LoadScriptable(ft);
            if (typeof(Object).IsAssignableFrom(ft))
            {
                if (ft.IsAbstract || ft == typeof(Object) || ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
                var blank = (Object)Activator.CreateInstance(ft, true);
                blank.objectName = fieldName;
                return blank;
            }
            if (ft.IsClass && !ft.IsAbstract && plainDepth < 5 && IsSerializableType(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
            {
                var inst = Activator.CreateInstance(ft);
                FillFields(inst, owner, depth, plainDepth + 1, inPrefab);
                return inst;
            }
            return null;
        }

        static bool HasMouseHandler(Type t)
        {
            foreach (var n in new[] { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton", "OnMouseDrag", "OnMouseEnter", "OnMouseExit", "OnMouseOver" })
                if (FindMethod(t, n, 0) != null) return true;
            return false;
        }

        static GameObject NewChild(GameObject owner, string name, bool prefab)
        {
            var child = new GameObject(name);
            if (prefab) { child.active = false; child.fillPrefab = true; }
            child.transformComponent.SetParentRaw(owner.transformComponent);
            return child;
        }

        internal static void FillDefaults(object target) { FillFields(target, null, 2, 0, false); }

        /// <summary>
        /// Unity loads the particular asset that a field references. Here each ScriptableObject
        /// type has a single cached instance, so every field of that type gets the same object. It
        /// is taken from StandInAssets by type name, or else it is created and read from
        /// DataPath/&lt;TypeName&gt;.json when that file exists. Its remaining null fields are then
        /// filled without creating any GameObjects.
        /// </summary>
        internal static ScriptableObject LoadScriptable(Type type)
        {
            ScriptableObject so;
            if (scriptables.TryGetValue(type, out so) && !so.destroyed) return so;
            so = StandInAssets.Get<ScriptableObject>(type.Name);
            if (so != null && type.IsInstanceOfType(so)) return scriptables[type] = so;
            so = ScriptableObject.CreateInstance(type);
            so.objectName = type.Name;
            scriptables[type] = so;
            string file = Path.Combine(DataPath, type.Name + ".json");
            if (File.Exists(file))
            {
                try { JsonUtility.Populate(File.ReadAllText(file), so); }
                catch (Exception e) { Debug.LogError("Could not read " + file + ": " + e.Message); }
            }
            FillFields(so, null, 2, 0, false);
            return so;
        }
    }

    internal class Routine
    {
        public MonoBehaviour owner;
        public string methodName;
        public Coroutine handle;
        public Stack<IEnumerator> stack = new Stack<IEnumerator>();
        public object wait;
        public int waitFrame;
        public float waitUntil;
        public bool done;
    }

    internal class InvokeEntry
    {
        public MonoBehaviour owner;
        public string name;
        public float due, repeat;
        public bool cancelled;
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal Routine routine;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        bool done;
        public bool isDone { get { return done; } }
        public bool allowSceneActivation { get; set; }
        public event Action<AsyncOperation> completed;
        public AsyncOperation() { allowSceneActivation = true; }
        internal void Complete()
        {
            done = true;
            if (completed != null) completed(this);
        }
    }

    public static class Time
    {
        public const float FrameStep = 1f / 30f;
        static float t;
        static int frames;

        public static float time { get { return t; } }
        /// <summary>
        /// Both deltas are the fixed 1/30 s step, so 30 RunFrame calls advance Time.time by one
        /// second, up to float rounding. Unity measures real frame time and scales deltaTime by
        /// Time.timeScale.
        /// </summary>
        public static float deltaTime { get { return FrameStep; } }
        public static float unscaledDeltaTime { get { return FrameStep; } }
        public static int frameCount { get { return frames; } }

        internal static void Advance() { frames++; t += FrameStep; }
        internal static void ResetClock() { t = 0; frames = 0; }
    }
}
