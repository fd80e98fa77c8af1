// Stand-in of the Unity engine: transforms in 2D (rotation about z only).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion localRotation;
        public Vector3 localScale = new Vector3(1, 1, 1);
        Transform p;
        internal List<Transform> children = new List<Transform>();

        public Transform parent => p;
        /// <summary>
        /// Matches only a direct child by exact name, unlike Unity, which also follows paths such
        /// as a/b.
        /// </summary>
        public Transform Find(string name) => children.Find(c => c.name == name);

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            p?.children.Remove(this);
            p = parent;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                localScale = divide(scale, p?.lossyScale ?? new Vector3(1, 1, 1));
            }
        }

        public Vector3 position
        {
            get => p?.TransformPoint(localPosition) ?? localPosition;
            set => localPosition = p?.InverseTransformPoint(value) ?? value;
        }

        public Quaternion rotation
        {
            get => p == null ? localRotation : p.rotation * localRotation;
            set => localRotation = Quaternion.Euler(0, 0, value.z - (p?.rotation.z ?? 0));
        }

        public Vector3 lossyScale => multiply(p?.lossyScale ?? new Vector3(1, 1, 1), localScale);

        public Vector3 TransformVector(Vector3 v)
        {
            v = localRotation * multiply(v, localScale);
            return p?.TransformVector(v) ?? v;
        }

        public Vector3 TransformPoint(Vector3 v)
        {
            v = localRotation * multiply(v, localScale) + localPosition;
            return p?.TransformPoint(v) ?? v;
        }

        public Vector3 InverseTransformPoint(Vector3 v)
        {
            v = p?.InverseTransformPoint(v) ?? v;
            return divide(Quaternion.Euler(0, 0, -localRotation.z) * (v - localPosition), localScale);
        }

        static Vector3 multiply(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Vector3 divide(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Rect rect
        {
            get
            {
                // The rect comes from pivot and sizeDelta alone; this stub has no anchors, unlike
                // Unity's RectTransform.
                var min = new Vector2(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y);
                return new Rect { min = min, max = min + sizeDelta };
            }
        }
    }
}
