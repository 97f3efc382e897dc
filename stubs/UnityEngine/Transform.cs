// Stand-in for UnityEngine.Transform and RectTransform: the parent/child hierarchy with local and world position, rotation and scale composed as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentT;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [SerializeField] private Vector3 m_LocalPosition;
        [SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] private Vector3 m_LocalScale = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value.normalized; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        // World values: the parent's transform applied to the local ones (rotation ignores scale but mirrors with a negative one, as in Unity).
        public Vector3 position
        {
            get => parentT == null ? m_LocalPosition : parentT.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentT == null ? m_LocalRotation : parentT.rotation * Mirror(parentT.lossyScale, m_LocalRotation);
            set => localRotation = parentT == null ? value : Mirror(parentT.lossyScale, Quaternion.Inverse(parentT.rotation) * value);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale => parentT == null ? m_LocalScale : Vector3.Scale(parentT.lossyScale, m_LocalScale);

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
            return parentT == null ? local : parentT.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (parentT != null) p = parentT.InverseTransformPoint(p);
            Vector3 v = Quaternion.Inverse(m_LocalRotation) * (p - m_LocalPosition);
            return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
        }

        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        // Under a parent scaled negatively on an axis, a child's rotation is mirrored the same way.
        static Quaternion Mirror(Vector3 s, Quaternion q)
        {
            float sx = s.x < 0 ? -1 : 1, sy = s.y < 0 ? -1 : 1, sz = s.z < 0 ? -1 : 1;
            return new Quaternion(q.x * sy * sz, q.y * sx * sz, q.z * sx * sy, q.w);
        }

        public void Rotate(Vector3 eulers) => localRotation = m_LocalRotation * Quaternion.Euler(eulers);

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public Transform parent
        {
            get => parentT;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            for (Transform t = p; t != null; t = t.parentT)
                if (t == this) return;
            Vector3 worldPos = position, worldScale = lossyScale;
            Quaternion worldRot = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }
            if (!gameObject.isAsset && p != null && p.gameObject.isAsset) Debug.LogWarning("Parenting a scene object under a prefab asset.");
            Engine.Sync(gameObject);
        }

        /// <summary>
        /// The children are copied first, so the loop walks a snapshot even if the hierarchy
        /// changes inside it; Unity's enumerator reads the live children by index.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // A child by name, or by a path of names "a/b".
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t.children.Find(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    public sealed class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

        // Taken as the local position (the anchors' reference point at the parent's origin).
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        /// <summary>
        /// Without anchors the size is sizeDelta alone; in Unity, stretched anchors add the
        /// parent's span to it, so rect and sizeDelta can differ there.
        /// </summary>
        public Rect rect => new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y);

        // Corners relative to the anchors, computed from position, size and pivot.
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                Vector2 max = offsetMax;
                SetOffsets(value, max);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                Vector2 min = offsetMin;
                SetOffsets(min, value);
            }
        }

        void SetOffsets(Vector2 min, Vector2 max)
        {
            m_SizeDelta = max - min;
            anchoredPosition = min + Vector2.Scale(m_SizeDelta, m_Pivot);
        }
    }
}
