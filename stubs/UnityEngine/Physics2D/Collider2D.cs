// Stand-in for the Unity engine: Collider2D and the box, circle, polygon and edge colliders, placed where their transforms were when physics last synced them.
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        /// <summary>Every collider made; the queries take those enabled on active objects.</summary>
        internal static readonly List<Collider2D> all = new List<Collider2D>();

        protected Collider2D() { all.Add(this); }

        internal bool inWorld => !isDestroyed && gameObject != null && gameObject.isLive && enabled && gameObject.activeInHierarchy;

        /// <summary>The world shape physics last saw: taken when the collider is enabled or its shape is set, and at each sync.</summary>
        Shape2D shape;

        internal Shape2D GetShape() => shape;

        internal void Sync() => shape = BuildShape();

        void OnEnable() => Sync();

        internal abstract Shape2D BuildShape();

        /// <summary>A local point of the collider in world space.</summary>
        internal Vector2 ToWorld(Vector2 local) => transform.TransformPoint(local);

        internal Shape2D WorldShape(IEnumerable<Vector2[]> localPaths, bool closed)
        {
            var shape = new Shape2D { closed = closed };
            foreach (Vector2[] path in localPaths)
            {
                var world = new Vector2[path.Length];
                for (int i = 0; i < path.Length; i++) world[i] = ToWorld(path[i]);
                shape.paths.Add(world);
            }
            return shape;
        }

        public bool OverlapPoint(Vector2 point) => inWorld && GetShape().Overlaps(point, 0f);
    }

    public class BoxCollider2D : Collider2D
    {
        private Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get => m_Size;
            set { m_Size = value; Sync(); }
        }

        internal override Shape2D BuildShape()
        {
            Vector2 h = size * 0.5f;
            return WorldShape(new[] { new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) } }, true);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        private float m_Radius = 0.5f;

        public float radius
        {
            get => m_Radius;
            set { m_Radius = value; Sync(); }
        }

        internal override Shape2D BuildShape()
        {
            Vector3 scale = transform.lossyScale;
            var shape = WorldShape(new[] { new[] { Vector2.zero } }, true);
            shape.radius = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
            return shape;
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        // Unity's default shape without a sprite: a pentagon.
        private readonly List<Vector2[]> paths = new List<Vector2[]>
        {
            new[] { new Vector2(0f, 0.5f), new Vector2(-0.4755283f, 0.1545085f), new Vector2(-0.2938926f, -0.4045085f),
                new Vector2(0.2938926f, -0.4045085f), new Vector2(0.4755283f, 0.1545085f) }
        };

        /// <summary>The points of the first path.</summary>
        public Vector2[] points => paths.Count > 0 ? (Vector2[])paths[0].Clone() : new Vector2[0];

        public void SetPath(int index, Vector2[] points)
        {
            paths[index] = (Vector2[])points.Clone();
            Sync();
        }

        internal override Shape2D BuildShape() => WorldShape(paths, true);
    }

    public class EdgeCollider2D : Collider2D
    {
        private Vector2[] m_Points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public Vector2[] points
        {
            get => (Vector2[])m_Points.Clone();
            set { m_Points = (Vector2[])value.Clone(); Sync(); }
        }

        internal override Shape2D BuildShape() => WorldShape(new[] { m_Points }, false);
    }
}
