// Stand-in for UnityEngine UI layout roots: RectTransform, RectOffset, Canvas, CanvasGroup, CanvasRenderer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Read and written straight through localPosition, ignoring anchors and the parent rect;
        /// in Unity it is measured from the anchor reference point, so the two agree only when that
        /// point sits at the parent's pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { var p = localPosition; return new Vector2(p.x, p.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        Vector2 ParentSize()
        {
            var p = parent as RectTransform;
            if (p == null) return Vector2.zero;
            var r = p.rect;
            return new Vector2(r.width, r.height);
        }

        public Rect rect
        {
            get
            {
                var ps = ParentSize();
                float w = sizeDelta.x + (anchorMax.x - anchorMin.x) * ps.x;
                float h = sizeDelta.y + (anchorMax.y - anchorMin.y) * ps.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        public Vector2 offsetMin
        {
            get { return new Vector2(anchoredPosition.x - sizeDelta.x * pivot.x, anchoredPosition.y - sizeDelta.y * pivot.y); }
            set
            {
                var cur = offsetMin;
                var d = new Vector2(value.x - cur.x, value.y - cur.y);
                sizeDelta = new Vector2(sizeDelta.x - d.x, sizeDelta.y - d.y);
                anchoredPosition = new Vector2(anchoredPosition.x + d.x * (1f - pivot.x), anchoredPosition.y + d.y * (1f - pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get { return new Vector2(anchoredPosition.x + sizeDelta.x * (1f - pivot.x), anchoredPosition.y + sizeDelta.y * (1f - pivot.y)); }
            set
            {
                var cur = offsetMax;
                var d = new Vector2(value.x - cur.x, value.y - cur.y);
                sizeDelta = new Vector2(sizeDelta.x + d.x, sizeDelta.y + d.y);
                anchoredPosition = new Vector2(anchoredPosition.x + d.x * pivot.x, anchoredPosition.y + d.y * pivot.y);
            }
        }
    }

    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset() { }

        public int horizontal { get { return left + right; } }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public static event Action willRenderCanvases;

        public static void ForceUpdateCanvases()
        {
            var handler = willRenderCanvases;
            if (handler != null) handler();
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool ignoreParentGroups;
    }

    public class CanvasRenderer : Component
    {
    }
}
