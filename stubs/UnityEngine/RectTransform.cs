// Stand-in for UnityEngine UI layout roots: RectTransform, RectTransformUtility, Canvas, CanvasGroup, CanvasRenderer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta = new Vector2(100f, 100f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { var p = localPosition; return new Vector2(p.x, p.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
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

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var ps = ParentSize();
            int i = (int)axis;
            var sd = sizeDelta;
            if (i == 0) sd.x = size - (anchorMax.x - anchorMin.x) * ps.x;
            else sd.y = size - (anchorMax.y - anchorMin.y) * ps.y;
            sizeDelta = sd;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool horizontal = edge == Edge.Left || edge == Edge.Right;
            bool end = edge == Edge.Right || edge == Edge.Top;
            float anchor = end ? 1f : 0f;
            if (horizontal) { anchorMin = new Vector2(anchor, anchorMin.y); anchorMax = new Vector2(anchor, anchorMax.y); }
            else { anchorMin = new Vector2(anchorMin.x, anchor); anchorMax = new Vector2(anchorMax.x, anchor); }
            var sd = sizeDelta;
            var ap = anchoredPosition;
            if (horizontal)
            {
                sd.x = size;
                ap.x = end ? -inset - size * (1f - pivot.x) : inset + size * pivot.x;
            }
            else
            {
                sd.y = size;
                ap.y = end ? -inset - size * (1f - pivot.y) : inset + size * pivot.y;
            }
            sizeDelta = sd;
            anchoredPosition = ap;
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++) fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
        }

        public void ForceUpdateRectTransforms() { }
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            return RectangleContainsScreenPoint(rect, screenPoint, null);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (rect == null) return false;
            var local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            return rect.rect.Contains(new Vector2(local.x, local.y));
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect != null ? rect.position.z : 0f);
            return true;
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return new Vector2(worldPoint.x, worldPoint.y); }
    }

    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }

        public int horizontal { get { return left + right; } }

        public int vertical { get { return top + bottom; } }

        public Rect Add(Rect rect) { return new Rect(rect.x - left, rect.y - top, rect.width + horizontal, rect.height + vertical); }

        public Rect Remove(Rect rect) { return new Rect(rect.x + left, rect.y + top, rect.width - horizontal, rect.height - vertical); }
    }

    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public float planeDistance = 100f;
        public bool overrideSorting;
        public int sortingOrder;
        public int sortingLayerID;
        public float scaleFactor = 1f;
        public float referencePixelsPerUnit = 100f;
        public bool pixelPerfect;

        public string sortingLayerName
        {
            get { return SortingLayer.IDToName(sortingLayerID); }
            set { sortingLayerID = SortingLayer.NameToID(value); }
        }

        public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }

        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                var all = GetComponentsInParent<Canvas>(true);
                if (all.Length > 0) root = all[all.Length - 1];
                return root;
            }
        }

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
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }

    public class CanvasRenderer : Component
    {
        Color color = Color.white;
        public bool cull;

        public void SetColor(Color c) { color = c; }
        public Color GetColor() { return color; }
        public void SetAlpha(float a) { color = new Color(color.r, color.g, color.b, a); }
        public float GetAlpha() { return color.a; }
    }
}
