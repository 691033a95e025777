// Plain stand-in for Unity's engine: Transform and RectTransform (world position = parent's world position + localPosition;
// rotation and scale are stored, not applied to positions).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        internal Transform() { }

        public Vector3 position
        {
            // World position is the parent's world position plus localPosition, ignoring the
            // parent's rotation and scale, unlike Unity, which applies both; the setter subtracts
            // in the same way.
            get => m_Parent is null ? localPosition : m_Parent.position + localPosition;
            set => localPosition = m_Parent is null ? value : value - m_Parent.position;
        }
        public Quaternion rotation
        {
            get => m_Parent is null ? localRotation : m_Parent.rotation * localRotation;
            set => localRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root => m_Parent is null ? this : m_Parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetAsLastSibling()
        {
            if (m_Parent is null) return;
            m_Parent.children.Remove(this);
            m_Parent.children.Add(this);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_Parent)) return;
            var go = gameObject;
            bool before = go.activeInHierarchy;
            var wasActive = before ? EngineHost.ActiveTree(go) : null;
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            m_Parent?.children.Remove(this);
            m_Parent = parent;
            parent?.children.Add(this);
            // Only position and rotation are kept; localScale is left unchanged, unlike Unity,
            // which also adjusts it to keep the world scale.
            if (worldPositionStays) { position = worldPos; rotation = worldRot; }
            if (before && !go.activeInHierarchy) EngineHost.Deactivated(wasActive);
            else if (!before && go.activeInHierarchy) EngineHost.Activated(go);
        }

        public void DetachChildren()
        {
            foreach (var child in children.ToArray()) child.SetParent(null, true);
        }

        /// <summary>Rotates about an axis in local space; the rotation is stored only.</summary>
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        internal virtual void CopyLocal(Transform other)
        {
            localPosition = other.localPosition;
            localRotation = other.localRotation;
            localScale = other.localScale;
        }

        /// <summary>Swaps this plain Transform for a RectTransform keeping parent, children, locals and sibling index.</summary>
        internal RectTransform ReplaceByRect()
        {
            var go = gameObject;
            var rt = new RectTransform { gameObject = go, m_Parent = m_Parent };
            rt.CopyLocal(this);
            if (m_Parent is not null) m_Parent.children[m_Parent.children.IndexOf(this)] = rt;
            foreach (var child in children) { child.m_Parent = rt; rt.children.Add(child); }
            children.Clear();
            go.components[go.components.IndexOf(this)] = rt;
            go.transform = rt;
            m_Destroyed = true;
            return rt;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }

        internal override void CopyLocal(Transform other)
        {
            base.CopyLocal(other);
            if (other is RectTransform r) anchoredPosition = r.anchoredPosition;
        }
    }
}
