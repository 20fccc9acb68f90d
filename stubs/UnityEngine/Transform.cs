// Stand-in for the 3D engine (not the engine itself): the transform hierarchy. Local position,
// rotation and scale are stored; world values are worked out through the parents.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => m_LocalRotation = Quaternion.Euler(value);
        }

        public Vector3 position
        {
            get => parentT == null ? m_LocalPosition : parentT.localToWorldMatrix.MultiplyPoint(m_LocalPosition);
            set => m_LocalPosition = parentT == null ? value : parentT.worldToLocalMatrix.MultiplyPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? m_LocalRotation : parentT.rotation * m_LocalRotation;
            set => m_LocalRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Matrix4x4 localToWorldMatrix =>
            (parentT == null ? Matrix4x4.identity : parentT.localToWorldMatrix) * Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        Vector3 lossyScale => parentT == null ? m_LocalScale : Vector3.Scale(parentT.lossyScale, m_LocalScale);

        /// <summary>Setting the parent keeps the world position, rotation and scale.</summary>
        public Transform parent { get => parentT; set => SetParent(value, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 worldPosition = position, worldScale = lossyScale;
            Quaternion worldRotation = rotation;
            parentT?.children.Remove(this);
            parentT = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 s = parent == null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(worldScale.x / s.x, worldScale.y / s.y, worldScale.z / s.z);
            }
            Loop.Wake(gameObject);
        }

        /// <summary>Moves along the object's own axes (Space.Self) or the world axes.</summary>
        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position = position + (relativeTo == Space.World ? translation : rotation * translation);

        public void Translate(float x, float y, float z, Space relativeTo = Space.Self) => Translate(new Vector3(x, y, z), relativeTo);

        /// <summary>Turns about the object's own axes.</summary>
        public void Rotate(Vector3 eulers) => m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);

        /// <summary>Points the z axis at the target, keeping the y axis as near to world up as it can.</summary>
        public void LookAt(Transform target)
        {
            Vector3 direction = target.position - position;
            if (direction.magnitude > 1e-6f) rotation = Quaternion.LookRotation(direction, Vector3.up);
        }

        /// <summary>A descendant by a path of child names such as "a/b/c" (inactive ones too), or null.</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
                if ((t = t.children.Find(c => c.name == part)) == null) return null;
            return t;
        }

        /// <summary>Takes over the place and local values of the transform it replaces.</summary>
        internal void Take(Transform old)
        {
            (m_LocalPosition, m_LocalRotation, m_LocalScale, parentT) = (old.m_LocalPosition, old.m_LocalRotation, old.m_LocalScale, old.parentT);
            if (parentT != null) parentT.children[parentT.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (var c in children) c.parentT = this;
            old.destroyed = true;
        }
    }

    /// <summary>A user-interface transform, anchored at its parent's centre: the anchored position is the local position.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }
    }
}
