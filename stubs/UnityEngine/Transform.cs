// Stands in for Unity's engine: written from this project's callers.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Transform : Component
    {
        internal readonly List<Transform> children = new();

        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public int childCount => children.Count;
        /// <summary>
        /// An index outside the children throws List's ArgumentOutOfRangeException, whereas Unity
        /// throws its own exception saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        internal static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        static float Inv(float s) => s == 0f ? 0f : 1f / s;

        internal Vector3 lossyScale => parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale);

        internal Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return parent == null ? local : parent.TransformPoint(local);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = (parent == null ? p : parent.InverseTransformPoint(p)) - localPosition;
            return Vector3.Scale(Inverse(localRotation) * local, new Vector3(Inv(localScale.x), Inv(localScale.y), Inv(localScale.z)));
        }

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.TransformPoint(localPosition);
            set => localPosition = parent == null ? value : parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            var (p, r, s) = (position, rotation, lossyScale);
            SetParentQuiet(parent);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
                var ps = parent == null ? Vector3.one : parent.lossyScale;
                localScale = Vector3.Scale(s, new Vector3(Inv(ps.x), Inv(ps.y), Inv(ps.z)));
            }
            Engine.Refresh(gameObject);
        }

        internal void SetParentQuiet(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }
}
