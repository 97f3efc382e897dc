// Stand-in for Unity's 2D colliders (box, circle, polygon) and Collision2D: each gives its outline in world space for the physics step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        [SerializeField] private bool m_IsTrigger;
        [SerializeField] private Vector2 m_Offset;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Vector2 offset { get => m_Offset; set => m_Offset = value; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        internal Vector2 World(Vector2 local) => transform.TransformPoint(local + m_Offset);

        // The world outline: polygons, or a circle when radius > 0.
        internal virtual void GetShape(List<Vector2[]> polygons, out Vector2 center, out float radius)
        {
            center = Vector2.zero;
            radius = 0f;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Vector2 size { get => m_Size; set => m_Size = value; }

        internal override void GetShape(List<Vector2[]> polygons, out Vector2 center, out float radius)
        {
            center = Vector2.zero;
            radius = 0f;
            Vector2 h = m_Size / 2f;
            polygons.Add(new[] { World(new Vector2(-h.x, -h.y)), World(new Vector2(h.x, -h.y)), World(new Vector2(h.x, h.y)), World(new Vector2(-h.x, h.y)) });
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }

        internal override void GetShape(List<Vector2[]> polygons, out Vector2 center, out float radius)
        {
            Vector3 s = transform.lossyScale;
            center = World(Vector2.zero);
            radius = m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
        }
    }

    public sealed class PolygonCollider2D : Collider2D
    {
        [SerializeField] private List<Vector2[]> m_Paths = new List<Vector2[]>();

        public int pathCount
        {
            get => m_Paths.Count;
            set
            {
                while (m_Paths.Count < value) m_Paths.Add(new Vector2[0]);
                if (m_Paths.Count > value) m_Paths.RemoveRange(value, m_Paths.Count - value);
            }
        }

        public Vector2[] points { get => pathCount > 0 ? GetPath(0) : new Vector2[0]; set => SetPath(0, value); }

        public Vector2[] GetPath(int index) => (Vector2[])m_Paths[index].Clone();

        public void SetPath(int index, Vector2[] points)
        {
            if (index >= pathCount) pathCount = index + 1;
            m_Paths[index] = (Vector2[])points.Clone();
        }

        internal override void GetShape(List<Vector2[]> polygons, out Vector2 center, out float radius)
        {
            center = Vector2.zero;
            radius = 0f;
            foreach (Vector2[] path in m_Paths)
            {
                if (path.Length < 2) continue;
                polygons.Add(Array.ConvertAll(path, World));
            }
        }
    }

    /// <summary>
    /// Holds only the two colliders; Unity's version also reports contact points, relative velocity
    /// and whether the contact is enabled.
    /// </summary>
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }
}
