// Stand-in for the Unity engine: Renderer and its kinds (sprite, mesh, line, trail), MeshFilter and SortingLayer; they keep what they are told, nothing is drawn.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material shared, instance;
        MaterialPropertyBlock block;
        int layerId;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get => layerId; set => layerId = SortingLayer.IDToName(value) != null ? value : 0; }
        public string sortingLayerName { get => SortingLayer.IDToName(layerId); set => layerId = SortingLayer.NameToID(value); }

        public Material sharedMaterial { get => shared; set { shared = value; instance = null; } }

        /// <summary>The first read makes a copy of the shared material for this renderer alone.</summary>
        public Material material
        {
            get
            {
                if (shared != null && shared != instance) shared = instance = new Material(shared);
                return shared;
            }
            set { shared = instance = value; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) { block = null; return; }
            block = block ?? new MaterialPropertyBlock();
            block.sheet.CopyFrom(properties.sheet);
        }

        /// <summary>What is drawn (a mesh renderer's mesh), in local space; the world bounds enclose it as the transform places it.</summary>
        internal virtual Bounds localBounds => default;

        public Bounds bounds
        {
            get
            {
                Bounds local = localBounds;
                Vector3[] corners = Enumerable.Range(0, 8).Select(i => transform.TransformPoint(local.center + Vector3.Scale(local.extents,
                    new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)))).ToArray();
                var world = new Bounds();
                world.SetMinMax(new Vector3(corners.Min(c => c.x), corners.Min(c => c.y), corners.Min(c => c.z)),
                    new Vector3(corners.Max(c => c.x), corners.Max(c => c.y), corners.Max(c => c.z)));
                return world;
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public sealed class MeshRenderer : Renderer
    {
        public Mesh additionalVertexStreams { get; set; }

        internal override Bounds localBounds
        {
            get
            {
                Mesh mesh = GetComponent<MeshFilter>()?.sharedMesh;
                return mesh != null ? mesh.bounds : default;
            }
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh instance;

        public Mesh sharedMesh { get; set; }

        /// <summary>The first read makes a copy of the shared mesh for this filter alone.</summary>
        public Mesh mesh
        {
            get
            {
                if (sharedMesh != null && sharedMesh != instance) sharedMesh = instance = sharedMesh.Duplicate();
                return sharedMesh;
            }
            set { sharedMesh = instance = value; }
        }
    }

    public sealed class LineRenderer : Renderer
    {
        /// <summary>A new LineRenderer has two positions, (0,0,0) and (0,0,1), as in Unity.</summary>
        Vector3[] points = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public int positionCount { get => points.Length; set => Array.Resize(ref points, Math.Max(0, value)); }
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public void SetPositions(Vector3[] positions) => Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
    }

    public sealed class TrailRenderer : Renderer
    {
        public bool autodestruct { get; set; }
    }

    /// <summary>The project's sorting layers, in drawing order; the id of a layer is its place in the list.</summary>
    public struct SortingLayer
    {
        static readonly string[] names = { "Default", "BelowAvatar", "Avatar", "Above" };

        /// <summary>An unknown name gives the Default layer's id.</summary>
        public static int NameToID(string name) => Math.Max(0, Array.IndexOf(names, name));
        public static string IDToName(int id) => id >= 0 && id < names.Length ? names[id] : null;
    }
}
