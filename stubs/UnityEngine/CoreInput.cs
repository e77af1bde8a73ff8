// Stand-in for UnityEngine (engine core): Input (fed by the player), KeyCode, Camera, 2D colliders, Physics2D.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32, Mouse0 = 323
    }

    public static class Input
    {
        static Vector3 mouse;
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static readonly bool[] pendingDown = new bool[3], pendingUp = new bool[3];
        static readonly HashSet<KeyCode> keysPending = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get { return mouse; } }

        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && held[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && down[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && up[button]; }

        public static bool GetKeyDown(KeyCode key) { return MouseKey(key, down) || keysDown.Contains(key); }

        static bool MouseKey(KeyCode key, bool[] state)
        {
            int b = key - KeyCode.Mouse0;
            return b >= 0 && b < 3 && state[b];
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

    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();

        public float orthographicSize = 5f;
        public float fieldOfView = 60f;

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

        /// <summary>
        /// This returns the position unchanged with no projection, so screen and world coordinates
        /// are the same here, unlike Unity, where the point is mapped through the camera's view and
        /// projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        /// <summary>
        /// Rotation is ignored here: size comes from lossyScale times the local size, so a rotated
        /// box keeps its unrotated width and height. Unity's bounds instead enclose the rotated
        /// shape. The z size is always 0.
        /// </summary>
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

        /// <summary>
        /// The point is tested against the axis-aligned bounds above, so a rotated box matches
        /// points that lie outside its real outline. Unity tests the collider's actual shape.
        /// </summary>
        public virtual bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 LocalSize() { return size; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;
        public static bool queriesHitTriggers { get; set; } = true;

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
        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results) { return OverlapPointNonAlloc(point, results, DefaultRaycastLayers); }
        public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask)
        {
            var hits = HitsAt(point, layerMask);
            int n = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }
    }
}
