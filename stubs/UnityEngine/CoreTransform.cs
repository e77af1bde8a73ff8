// Stand-in for UnityEngine (engine core): Transform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        Vector3 localPos = Vector3.zero;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        protected internal Transform() { }

        internal void MoveStateTo(Transform t)
        {
            t.parentTransform = parentTransform;
            t.children = children;
            t.localPos = localPos; t.localRot = localRot; t.localScl = localScl;
            foreach (var c in children) c.parentTransform = t;
            if (parentTransform != null)
            {
                int i = Engine.IndexOfRef(parentTransform.children, this);
                if (i >= 0) parentTransform.children[i] = t;
            }
            children = new List<Transform>();
            parentTransform = null;
        }

        internal List<Transform> Children() { return new List<Transform>(children); }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
        }

        public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x != 0 ? v.x / s.x : 0, s.y != 0 ? v.y / s.y : 0, s.z != 0 ? v.z / s.z : 0);
        }

        public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }
        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTransform)) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot parent a transform to its own child"); return; }
            Vector3 wp = position; Quaternion wr = rotation; Vector3 ws = lossyScale;
            bool was = go.activeInHierarchy;
            if (parentTransform != null) Engine.RemoveRef(parentTransform.children, this);
            else Engine.RemoveRef(Engine.roots, go);
            bool wasDdol = root.go.dontDestroy;
            parentTransform = p;
            if (p != null) p.children.Add(this);
            else { Engine.roots.Add(go); go.dontDestroy = wasDdol; }
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                localScl = new Vector3(ps.x != 0 ? ws.x / ps.x : ws.x, ps.y != 0 ? ws.y / ps.y : ws.y, ps.z != 0 ? ws.z / ps.z : ws.z);
            }
            bool now = go.activeInHierarchy;
            if (was != now) Engine.ActivationChanged(go, now);
        }
        internal void SetParentRaw(Transform p)
        {
            if (parentTransform != null) Engine.RemoveRef(parentTransform.children, this);
            else Engine.RemoveRef(Engine.roots, go);
            parentTransform = p;
            if (p != null) p.children.Add(this);
            else Engine.roots.Add(go);
        }

        public Transform root
        {
            get { var t = this; while (t.parentTransform != null) t = t.parentTransform; return t; }
        }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }
        /// <summary>
        /// This enumerates a copy of the child list, so reparenting children inside the loop skips
        /// none, while Unity's enumerator reads the live children by index.
        /// </summary>
        public IEnumerator GetEnumerator() { return Children().GetEnumerator(); }
        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parentTransform) if (ReferenceEquals(t, p)) return true;
            return false;
        }
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in cur.children) if (c.go.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        List<Transform> Siblings() { return parentTransform != null ? parentTransform.children : null; }
        public void SetSiblingIndex(int index)
        {
            var s = Siblings();
            if (s == null)
            {
                Engine.RemoveRef(Engine.roots, go);
                Engine.roots.Insert(Mathf.Clamp(index, 0, Engine.roots.Count), go);
                return;
            }
            Engine.RemoveRef(s, this);
            s.Insert(Mathf.Clamp(index, 0, s.Count), this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
