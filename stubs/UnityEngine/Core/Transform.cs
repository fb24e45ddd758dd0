// Stand-in for UnityEngine (Unity engine): Transform. Holds only what src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Position, rotation and scale in a parent/child hierarchy. World values are composed from
    /// the local ones up the parent chain (translate, rotate, scale), as Unity composes them.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        // Only GameObject (and the stand-in) creates transforms.
        internal Transform()
        {
        }

        // ---- local values

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); }
        }

        /// <summary>RectTransform keeps its position as an anchored position and overrides these.</summary>
        internal virtual Vector3 GetLocalPosition()
        {
            return m_LocalPosition;
        }

        internal virtual void SetLocalPosition(Vector3 value)
        {
            m_LocalPosition = value;
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = Quaternion.Normalize(value); }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        // ---- world values

        public Vector3 position
        {
            get
            {
                Vector3 local = GetLocalPosition();
                return (object)m_Parent == null ? local : m_Parent.TransformPoint(local);
            }
            set
            {
                SetLocalPosition((object)m_Parent == null ? value : m_Parent.InverseTransformPoint(value));
            }
        }

        public Quaternion rotation
        {
            get { return (object)m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set
            {
                m_LocalRotation = (object)m_Parent == null
                    ? Quaternion.Normalize(value)
                    : Quaternion.Normalize(Quaternion.Inverse(m_Parent.rotation) * value);
            }
        }

        /// <summary>World scale, composed as a plain per-axis product up the chain.</summary>
        internal Vector3 lossyScale
        {
            get { return (object)m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
            set { rotation = Quaternion.FromToRotation(Vector3.right, value); }
        }

        /// <summary>A point in this transform's local space, in world space.</summary>
        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = GetLocalPosition() + m_LocalRotation * Vector3.Scale(m_LocalScale, position);
            return (object)m_Parent == null ? p : m_Parent.TransformPoint(p);
        }

        /// <summary>A world-space point, in this transform's local space.</summary>
        internal Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 inParent = (object)m_Parent == null ? position : m_Parent.InverseTransformPoint(position);
            Vector3 p = Quaternion.Inverse(m_LocalRotation) * (inParent - GetLocalPosition());
            return new Vector3(SafeDiv(p.x, m_LocalScale.x), SafeDiv(p.y, m_LocalScale.y), SafeDiv(p.z, m_LocalScale.z));
        }

        private static float SafeDiv(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        /// <summary>Rotates by angle degrees around axis, in local space (Space.Self).</summary>
        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
        }

        /// <summary>Rotates the transform around a world point and world axis by angle degrees.</summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            Vector3 pos = position;
            position = point + q * (pos - point);
            rotation = q * rotation;
        }

        // ---- hierarchy

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>
        /// Moves under a new parent (null = scene root). With worldPositionStays the world position,
        /// rotation and scale are kept; otherwise the local values are.
        /// </summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == null)
            {
                parent = null;
            }
            if ((object)parent == (object)m_Parent)
            {
                return;
            }
            for (Transform t = parent; (object)t != null; t = t.m_Parent)
            {
                if ((object)t == (object)this)
                {
                    Debug.LogError("Cannot make a transform a child of itself or of its own children.");
                    return;
                }
            }

            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = m_GameObject.activeInHierarchy;

            if ((object)m_Parent != null)
            {
                m_Parent.m_Children.Remove(this);
            }
            else
            {
                StandIn.Engine.OnRootRemoved(m_GameObject);
            }
            m_Parent = parent;
            if ((object)parent != null)
            {
                parent.m_Children.Add(this);
            }
            else
            {
                StandIn.Engine.OnRootAdded(m_GameObject);
            }

            if (worldPositionStays)
            {
                rotation = worldRot;
                Vector3 parentScale = (object)m_Parent == null ? Vector3.one : m_Parent.lossyScale;
                // World scale is kept here by dividing each axis by the parent's per-axis product,
                // ignoring rotation. Unity's world scale takes the rotations in the chain into
                // account, so with a rotated, unevenly scaled parent the kept scale can differ
                // from what Unity gives.
                m_LocalScale = new Vector3(SafeDivScale(worldScale.x, parentScale.x), SafeDivScale(worldScale.y, parentScale.y), SafeDivScale(worldScale.z, parentScale.z));
                position = worldPos;
            }
            OnParentChanged();

            StandIn.Engine.OnParentChanged(m_GameObject, wasActive);
        }

        private static float SafeDivScale(float a, float b)
        {
            return b == 0f ? a : a / b;
        }

        /// <summary>Hook for RectTransform (its anchored position depends on the parent's rect).</summary>
        internal virtual void OnParentChanged()
        {
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count)
            {
                // This stub throws IndexOutOfRangeException with this message, whereas Unity
                // throws a UnityException with it.
                throw new IndexOutOfRangeException("Transform child out of bounds");
            }
            return m_Children[index];
        }

        /// <summary>A direct child by name, or a descendant by a path such as "a/b/c"; inactive ones too.</summary>
        public Transform Find(string n)
        {
            if (n == null)
            {
                return null;
            }
            Transform current = this;
            string[] parts = n.Split('/');
            foreach (string part in parts)
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                List<Transform> children = current.m_Children;
                for (int i = 0; i < children.Count; i++)
                {
                    if (children[i].m_GameObject.name == part)
                    {
                        next = children[i];
                        break;
                    }
                }
                if ((object)next == null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public int GetSiblingIndex()
        {
            if ((object)m_Parent == null)
            {
                return StandIn.Engine.GetRootIndex(m_GameObject);
            }
            return m_Parent.m_Children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            if ((object)m_Parent == null)
            {
                StandIn.Engine.SetRootIndex(m_GameObject, index);
                return;
            }
            List<Transform> siblings = m_Parent.m_Children;
            siblings.Remove(this);
            if (index < 0)
            {
                index = 0;
            }
            if (index > siblings.Count)
            {
                index = siblings.Count;
            }
            siblings.Insert(index, this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        /// <summary>Enumerates the direct children (by index, as Unity does).</summary>
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++)
            {
                yield return m_Children[i];
            }
        }
    }
}
