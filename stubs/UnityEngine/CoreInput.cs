// Stand-in for UnityEngine (engine core): Input (fed by the player), KeyCode, Touch, Camera, 2D colliders, Physics2D, LayerMask, Ray.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
        Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
        LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
        KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        RightAlt = 307, LeftAlt = 308, LeftCommand = 310, LeftApple = 310, LeftWindows = 311, RightCommand = 309, RightApple = 309, RightWindows = 312,
        Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Vector3 mouse;
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly bool[] pendingDown = new bool[3], pendingUp = new bool[3];
        static readonly HashSet<KeyCode> keysPending = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return mouse; } }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
        public static bool mousePresent { get { return true; } }
        public static bool multiTouchEnabled { get; set; }
        public static bool simulateMouseWithTouches { get; set; }
        public static bool touchSupported { get { return false; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
        public static bool anyKey { get { return held[0] || held[1] || held[2] || keysDown.Count > 0; } }
        public static bool anyKeyDown { get { return down[0] || down[1] || down[2] || keysDown.Count > 0; } }
        public static string inputString { get { return ""; } }
        public static Vector3 acceleration { get { return Vector3.zero; } }

        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && held[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && down[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && up[button]; }

        public static bool GetKeyDown(KeyCode key) { return MouseKey(key, down) || keysDown.Contains(key); }
        public static bool GetKey(KeyCode key) { return MouseKey(key, held) || keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return MouseKey(key, up) || keysUp.Contains(key); }
        public static bool GetKeyDown(string name) { return GetKeyDown(Parse(name)); }
        public static bool GetKey(string name) { return GetKey(Parse(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(Parse(name)); }
        public static bool GetButton(string name) { return false; }
        public static bool GetButtonDown(string name) { return name == "Cancel" ? keysDown.Contains(KeyCode.Escape) : name == "Submit" ? keysDown.Contains(KeyCode.Return) : false; }
        public static bool GetButtonUp(string name) { return false; }
        public static float GetAxis(string name) { return 0f; }
        public static float GetAxisRaw(string name) { return 0f; }
        public static void ResetInputAxes() { }

        static bool MouseKey(KeyCode key, bool[] state)
        {
            int b = key - KeyCode.Mouse0;
            return b >= 0 && b < 3 && state[b];
        }

        static KeyCode Parse(string name)
        {
            KeyCode k;
            if (Enum.TryParse(name, true, out k)) return k;
            switch (name.ToLowerInvariant())
            {
                case "escape": return KeyCode.Escape;
                case "space": return KeyCode.Space;
                case "return": case "enter": return KeyCode.Return;
                default: return KeyCode.None;
            }
        }

        public static GameObject pointerTarget { get; private set; }
        public static void SetPointerTarget(GameObject target) { pointerTarget = target; }
        public static void SetMousePosition(Vector3 position) { mouse = position; }
        public static void PressMouse(int button) { if (button >= 0 && button < 3) pendingDown[button] = true; }
        public static void ReleaseMouse(int button) { if (button >= 0 && button < 3) pendingUp[button] = true; }
        public static void PressKey(KeyCode key) { keysPending.Add(key); }

        internal static void BeginFrame()
        {
            for (int b = 0; b < 3; b++)
            {
                if (pendingDown[b])
                {
                    pendingDown[b] = false;
                    if (!held[b]) { down[b] = true; held[b] = true; }
                }
                else if (pendingUp[b])
                {
                    pendingUp[b] = false;
                    if (held[b]) { up[b] = true; held[b] = false; }
                }
            }
            keysUp.Clear();
            keysUp.UnionWith(keysDown);
            keysDown.Clear();
            keysDown.UnionWith(keysPending);
            keysPending.Clear();
        }

        internal static void EndFrame()
        {
            for (int b = 0; b < 3; b++) { down[b] = false; up[b] = false; }
        }

        internal static void ResetState()
        {
            mouse = Vector3.zero;
            pointerTarget = null;
            for (int b = 0; b < 3; b++) { held[b] = down[b] = up[b] = pendingDown[b] = pendingUp[b] = false; }
            keysPending.Clear(); keysDown.Clear(); keysUp.Clear();
        }

        internal static void Forget(GameObject g) { }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct Ray2D
    {
        public Vector2 origin, direction;
        public Ray2D(Vector2 origin, Vector2 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector2 GetPoint(float distance) { return origin + direction * distance; }
    }

    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();

        public float orthographicSize = 5f;
        public bool orthographic = true;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
        public Rect rect = new Rect(0, 0, 1, 1);
        public float aspect { get { return 16f / 9f; } set { } }
        public int pixelWidth { get { return 1920; } }
        public int pixelHeight { get { return 1080; } }
        public Rect pixelRect { get { return new Rect(0, 0, pixelWidth, pixelHeight); } }

        public Camera() { cameras.Add(this); }

        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                foreach (var c in cameras) if (c.isActiveAndEnabled && c.gameObject.CompareTag("MainCamera")) return c;
                return null;
            }
        }
        public static Camera current { get { return main; } }
        public static Camera[] allCameras
        {
            get
            {
                cameras.RemoveAll(c => c.destroyed);
                return cameras.FindAll(c => c.isActiveAndEnabled).ToArray();
            }
        }
        public static int allCamerasCount { get { return allCameras.Length; } }

        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z); }
        public Vector3 ViewportToScreenPoint(Vector3 position) { return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z); }
        public Vector3 ViewportToWorldPoint(Vector3 position) { return ViewportToScreenPoint(position); }
        public Vector3 WorldToViewportPoint(Vector3 position) { return ScreenToViewportPoint(position); }
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, position.y, transform.position.z), Vector3.forward); }
        public Ray ViewportPointToRay(Vector3 position) { return ScreenPointToRay(ViewportToScreenPoint(position)); }
        public void Render() { }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        public bool usedByEffector;
        public PhysicsMaterial2D sharedMaterial;
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        public Bounds bounds
        {
            get
            {
                var s = transform.lossyScale;
                Vector2 local = LocalSize();
                var center = transform.TransformPoint(new Vector3(offset.x, offset.y, 0));
                return new Bounds(center, new Vector3(Math.Abs(local.x * s.x), Math.Abs(local.y * s.y), 0));
            }
        }

        internal virtual Vector2 LocalSize() { return Vector2.zero; }

        public virtual bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }

        internal bool Hittable { get { return isActiveAndEnabled; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public float edgeRadius;
        public bool autoTiling;
        internal override Vector2 LocalSize() { return size; }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override Vector2 LocalSize() { return new Vector2(radius * 2, radius * 2); }
        public override bool OverlapPoint(Vector2 point)
        {
            var s = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            return ((Vector2)bounds.center - point).sqrMagnitude <= r * r;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        public int pathCount { get { return 1; } set { } }
        public Vector2[] GetPath(int index) { return points; }
        public void SetPath(int index, Vector2[] path) { points = path; }
        internal override Vector2 LocalSize()
        {
            if (points == null || points.Length == 0) return Vector2.zero;
            Vector2 mn = points[0], mx = points[0];
            foreach (var p in points) { mn = Vector2.Min(mn, p); mx = Vector2.Max(mx, p); }
            return mx - mn;
        }
        public override bool OverlapPoint(Vector2 point)
        {
            if (points == null || points.Length < 3) return false;
            Vector2 p = transform.InverseTransformPoint(point);
            p -= offset;
            bool inside = false;
            for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
            {
                if ((points[i].y > p.y) != (points[j].y > p.y) &&
                    p.x < (points[j].x - points[i].x) * (p.y - points[i].y) / (points[j].y - points[i].y) + points[i].x)
                    inside = !inside;
            }
            return inside;
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];
        public override bool OverlapPoint(Vector2 point) { return false; }
    }

    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f, bounciness;
    }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity, gravityScale = 1f, mass = 1f, drag, angularDrag = 0.05f;
        public bool isKinematic, simulated = true, freezeRotation;
        public RigidbodyType2D bodyType;
        public Vector2 position { get { return transform.position; } set { transform.position = new Vector3(value.x, value.y, transform.position.z); } }
        public float rotation { get { return transform.eulerAngles.z; } set { transform.eulerAngles = new Vector3(0, 0, value); } }
        public void MovePosition(Vector2 p) { position = p; }
        public void MoveRotation(float angle) { rotation = angle; }
        public void AddForce(Vector2 force) { velocity += force / Math.Max(mass, 1e-4f); }
        public void Sleep() { }
        public void WakeUp() { }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        int mask;
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) { return m.mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(builtIn, layerName) is int i && i >= 0 && layerName != "" ? i : -1; }
        public static string LayerToName(int layer) { return layer >= 0 && layer < builtIn.Length ? builtIn[layer] : ""; }
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        public const int IgnoreRaycastLayer = 4;
        public static bool queriesHitTriggers { get; set; } = true;
        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

        internal static List<Collider2D> HitsAt(Vector2 point, int layerMask)
        {
            var hits = new List<Collider2D>();
            foreach (var g in Engine.AllObjects(false))
            {
                if ((layerMask & (1 << g.layer)) == 0) continue;
                foreach (var c in g.components)
                {
                    var col = c as Collider2D;
                    if (col == null || col.destroyed || !col.enabledFlag) continue;
                    if (col.isTrigger && !queriesHitTriggers) continue;
                    if (col.OverlapPoint(point)) hits.Add(col);
                }
            }
            var order = new Dictionary<Collider2D, int>();
            for (int i = 0; i < hits.Count; i++) order[hits[i]] = i;
            hits.Sort((a, b) =>
            {
                int z = a.transform.position.z.CompareTo(b.transform.position.z);
                return z != 0 ? z : order[b].CompareTo(order[a]);
            });
            return hits;
        }

        internal static Collider2D TopmostAt(Vector2 point)
        {
            var hits = HitsAt(point, DefaultRaycastLayers);
            return hits.Count > 0 ? hits[0] : null;
        }

        public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, DefaultRaycastLayers); }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            var hits = HitsAt(point, layerMask);
            return hits.Count > 0 ? hits[0] : null;
        }
        public static Collider2D OverlapPoint(Vector2 point, int layerMask, float minDepth, float maxDepth) { return OverlapPoint(point, layerMask); }
        public static Collider2D[] OverlapPointAll(Vector2 point) { return HitsAt(point, DefaultRaycastLayers).ToArray(); }
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask) { return HitsAt(point, layerMask).ToArray(); }
        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results) { return OverlapPointNonAlloc(point, results, DefaultRaycastLayers); }
        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask)
        {
            var hits = HitsAt(point, layerMask);
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }
        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask, float minDepth, float maxDepth) { return OverlapPointNonAlloc(point, results, layerMask); }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = new RaycastHit2D();
            if (direction.sqrMagnitude < 1e-12f || distance == 0)
            {
                var c = OverlapPoint(origin, layerMask);
                if (c != null) { hit.collider = c; hit.point = origin; }
                return hit;
            }
            var dir = direction.normalized;
            float max = float.IsInfinity(distance) ? 1000f : distance, step = 0.02f;
            for (float d = 0; d <= max; d += step)
            {
                var p = origin + dir * d;
                var c = OverlapPoint(p, layerMask);
                if (c != null) { hit.collider = c; hit.point = p; hit.distance = d; hit.fraction = d / max; hit.normal = -dir; return hit; }
            }
            return hit;
        }
        public static RaycastHit2D GetRayIntersection(Ray ray) { return Raycast(ray.origin, Vector2.zero, 0f); }
    }
}
