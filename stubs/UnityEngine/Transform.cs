// Part of the Unity engine stand-in: Transform and RectTransform (hierarchy, local and world placement), RectTransformUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        Vector3 m_LocalPosition;
        Quaternion m_LocalRotation = Quaternion.identity;
        Vector3 m_LocalScale = Vector3.one;
        [NonSerialized] Transform m_Parent;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        /// <summary>The product of the scales up the hierarchy (rotation ignored).</summary>
        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

        public Vector3 right { get { return rotation * Vector3.right; } }

        public Transform parent { get { return m_Parent; } set { SetParent(value); } }

        public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>Live, by index, as Unity's: a child removed while iterating shifts the next one into its place.</summary>
        public IEnumerator GetEnumerator() { for (int i = 0; i < children.Count; i++) yield return children[i]; }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            var local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
            return m_Parent == null ? local : m_Parent.TransformPoint(local);
        }

        /// <summary>
        /// InverseTransformPoint is internal in this stub, so game code cannot call it, unlike
        /// Unity, where it is public on Transform.
        /// </summary>
        internal Vector3 InverseTransformPoint(Vector3 position)
        {
            var p = m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
            var v = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Divide(v.x, m_LocalScale.x), Divide(v.y, m_LocalScale.y), Divide(v.z, m_LocalScale.z));
        }

        static float Divide(float a, float b) { return b == 0 ? 0 : a / b; }

        /// <summary>Moves along the object's own axes (rotation, not scale).</summary>
        public void Translate(Vector3 translation)
        {
            position += rotation * translation;
        }

        public void Translate(float x, float y, float z)
        {
            Translate(new Vector3(x, y, z));
        }

        /// <summary>Turns about the object's own axes.</summary>
        public void Rotate(Vector3 eulers)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        /// <summary>Keeps the world placement when asked, else the local values.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (SetParentQuietly(parent, worldPositionStays))
                Lifecycle.SyncHierarchy(gameObject);
        }

        /// <summary>SetParent without the lifecycle calls; false if nothing changed.</summary>
        internal bool SetParentQuietly(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_Parent))
                return false;
            if (parent != null && parent.IsChildOf(this))
            {
                Debug.LogError("Cannot set the parent of '" + name + "' to one of its children.");
                return false;
            }
            Vector3 p = position, s = lossyScale;
            Quaternion r = rotation;
            bool dontDestroy = root.gameObject.dontDestroy;
            m_Parent?.children.Remove(this);
            m_Parent = parent;
            if (parent != null)
                parent.children.Add(this);
            else
                gameObject.dontDestroy = dontDestroy;
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
                var ps = parent == null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(Divide(s.x, ps.x), Divide(s.y, ps.y), Divide(s.z, ps.z));
            }
            return true;
        }

        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t.m_Parent)
                if (t == parent)
                    return true;
            return false;
        }

        /// <summary>A direct child by name, or a path of names ("a/b").</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null)
                    return null;
            }
            return t;
        }

        public void SetAsFirstSibling()
        {
            // A root transform keeps its place here. In Unity, SetAsFirstSibling on a root moves
            // it to the top of its scene's root list.
            if (m_Parent == null)
                return;
            m_Parent.children.Remove(this);
            m_Parent.children.Insert(0, this);
        }

        /// <summary>This transform and all below it, depth first (a snapshot).</summary>
        internal List<Transform> Hierarchy()
        {
            var list = new List<Transform> { this };
            for (int i = 0; i < list.Count; i++)
                list.InsertRange(i + 1, list[i].children);
            return list;
        }

        /// <summary>Puts a transform of another kind (a RectTransform) in this one's place, keeping
        /// placement, parent and children.</summary>
        internal void ReplaceWith(Transform t)
        {
            t.m_LocalPosition = m_LocalPosition;
            t.m_LocalRotation = m_LocalRotation;
            t.m_LocalScale = m_LocalScale;
            t.m_Parent = m_Parent;
            if (m_Parent != null)
                m_Parent.children[m_Parent.children.IndexOf(this)] = t;
            t.children = children;
            foreach (var c in children)
                c.m_Parent = t;
            var go = gameObject;
            t.m_GameObject = go;
            go.components[go.components.IndexOf(this)] = t;
            go.m_Transform = t;
            destroyed = true;
        }
    }

    /// <summary>A UI transform with centred anchors: a rect of sizeDelta around the pivot;
    /// anchoredPosition is the pivot's place from the parent rect's centre.</summary>
    public class RectTransform : Transform
    {
        Vector2 m_SizeDelta = new Vector2(100, 100);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

        public Rect rect { get { return new Rect(-m_SizeDelta.x * m_Pivot.x, -m_SizeDelta.y * m_Pivot.y, m_SizeDelta.x, m_SizeDelta.y); } }

        Vector2 ParentCentre
        {
            get
            {
                var r = parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);
                return new Vector2(r.x + r.width / 2, r.y + r.height / 2);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - ParentCentre; }
            set { var v = value + ParentCentre; localPosition = new Vector3(v.x, v.y, localPosition.z); }
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>Plain maths for a screen-space overlay canvas: the screen point relative to the
        /// rect's world position, divided by its scale (the camera is not used).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            localPoint = new Vector2(local.x, local.y);
            // This stub always returns true. Unity's version returns false when the screen ray
            // does not meet the rect's plane.
            return true;
        }
    }
}
