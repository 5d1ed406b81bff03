// Stand-in for UnityEngine's Transform (the engine is a host: not rebuilt). Parent/children and plain local values;
// the world position is the parent's position plus the local position (rotation and scale are not composed).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new();

        public Vector3 localPosition { get; set; }

        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => m_parent;
            set => SetParent(value);
        }

        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.position + localPosition;
            set => localPosition = m_parent == null ? value : value - m_parent.position;
        }

        // Rotations are not composed through the hierarchy: the rotation is the local one.
        public Quaternion rotation
        {
            get => localRotation;
            set => localRotation = value;
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 world = position;
            DetachFromParent();
            m_parent = parent;
            parent?.m_children.Add(this);
            if (worldPositionStays) position = world;
            // Becoming a child of an active object runs the Awake not yet run.
            if (parent != null) GameObject.RunPendingAwake(gameObject);
        }

        internal void DetachFromParent()
        {
            m_parent?.m_children.Remove(this);
            m_parent = null;
        }
    }
}
