// Stand-in for the Unity engine: Mesh, the vertex and triangle data a MeshFilter holds (kept, never drawn).
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the vertex, normal, triangle, colour and uv arrays as private copies and the bounds as
    /// a plain value, which changes only through its setter, setting triangles, RecalculateBounds
    /// or Clear.
    /// </summary>
    public sealed class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        Vector3[] normalArray = new Vector3[0];
        int[] triangleArray = new int[0];
        Color[] colorArray = new Color[0];
        Vector2[] uvArray = new Vector2[0], uv3Array = new Vector2[0], uv4Array = new Vector2[0], uv5Array = new Vector2[0];

        // Arrays are copied in and out, as Unity's are.
        static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices { get => Copy(vertexArray); set => vertexArray = Copy(value); }
        public Vector3[] normals { get => Copy(normalArray); set => normalArray = Copy(value); }
        /// <summary>Setting the triangles recomputes the bounds, as in Unity.</summary>
        public int[] triangles { get => Copy(triangleArray); set { triangleArray = Copy(value); RecalculateBounds(); } }
        public Color[] colors { get => Copy(colorArray); set => colorArray = Copy(value); }
        public Vector2[] uv { get => Copy(uvArray); set => uvArray = Copy(value); }
        public Vector2[] uv3 { get => Copy(uv3Array); set => uv3Array = Copy(value); }
        public Vector2[] uv4 { get => Copy(uv4Array); set => uv4Array = Copy(value); }
        public Vector2[] uv5 { get => Copy(uv5Array); set => uv5Array = Copy(value); }
        public Bounds bounds { get; set; }

        internal Mesh Duplicate() => new Mesh { name = name, vertexArray = vertexArray, normalArray = normalArray, triangleArray = triangleArray,
            colorArray = colorArray, uvArray = uvArray, uv3Array = uv3Array, uv4Array = uv4Array, uv5Array = uv5Array, bounds = bounds };

        public void Clear()
        {
            vertexArray = new Vector3[0]; normalArray = new Vector3[0]; triangleArray = new int[0]; colorArray = new Color[0];
            uvArray = uv3Array = uv4Array = uv5Array = new Vector2[0];
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (vertexArray.Length == 0) { bounds = default; return; }
            Vector3 min = vertexArray[0], max = vertexArray[0];
            foreach (Vector3 v in vertexArray)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            var b = new Bounds();
            b.SetMinMax(min, max);
            bounds = b;
        }

        /// <summary>Each vertex gets the normalised sum of the face normals of the triangles that use it.</summary>
        public void RecalculateNormals()
        {
            var sums = new Vector3[vertexArray.Length];
            for (int i = 0; i + 2 < triangleArray.Length; i += 3)
            {
                int a = triangleArray[i], b = triangleArray[i + 1], c = triangleArray[i + 2];
                Vector3 n = Vector3.Cross(vertexArray[b] - vertexArray[a], vertexArray[c] - vertexArray[a]).normalized;
                sums[a] += n; sums[b] += n; sums[c] += n;
            }
            normalArray = sums.Select(n => n.normalized).ToArray();
        }

        /// <summary>Nothing is sent to a GPU; the data stays readable.</summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
    }
}
