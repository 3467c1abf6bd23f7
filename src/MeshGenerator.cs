/*
 * Builds a flat mesh from a 2D outline of at least three points through a shape-to-mesh helper,
 * then assigns it with the chosen material to this object's MeshFilter and MeshRenderer. Generate
 * creates the geometry and sizes the per-vertex arrays, then calls RefreshData. RefreshData fills
 * UVs, vertex colours and the uniform UV3 to UV5 channels from the inspector toggles, so after
 * changing those settings it can be called again without rebuilding the geometry. Awake generates
 * automatically when generateOnAwake is set and the outline is valid.
 */
using System.Collections.Generic;

using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
[DisallowMultipleComponent]
public class MeshGenerator : MonoBehaviour
{
    //this component builds a mesh on awake based on an outline

    public MeshFilter meshFilter { get; private set; }
    public List<Vector2> outline;
    public Material material;
    public bool generateOnAwake = true;

    public bool colorVertexes;
    [ColorUsage(showAlpha: true, hdr: true)]
    [ShowIfBool("colorVertexes")]
    public Color color;

    public bool setUniformUv3;
    [ShowIfBool("setUniformUv3")]
    public Vector2 uniformUv3;

    public bool setUniformUv4;
    [ShowIfBool("setUniformUv4")]
    public Vector2 uniformUv4;

    public bool setUniformUv5;
    [ShowIfBool("setUniformUv5")]
    public Vector2 uniformUv5;

    /// <summary>
    /// Returns a new list holding each outline point transformed from local to world space; the
    /// stored outline itself is left unchanged.
    /// </summary>
    public System.Collections.Generic.List<Vector2> globalOutline {
        get {
            System.Collections.Generic.List<Vector2> outline = new System.Collections.Generic.List<Vector2>(this.outline);
            for (int i = 0; i < outline.Count; i++) {
                outline[i] = transform.TransformPoint(outline[i]);
            }

            return outline;
        }
    }

    public bool useUvRect;
    [ShowIfBool("useUvRect")]
    public UVRect uvRect;
    
    /// <summary>
    /// Rectangle in local outline space that UVs are mapped across when useUvRect is set; the flip
    /// flags swap which edge each axis starts from.
    /// </summary>
    [System.Serializable]
    public class UVRect {
        public Vector2 origin;
        public float width, height;
        public float rotation;
        public bool flipX, flipY;
    }

    private Vector3[] vertices;
    public Mesh mesh { get; private set; }
    public int vertCount { get; private set; }
    private Color[] colors;
    private Vector2[] uv;
    private Vector2[] uv3;
    private Vector2[] uv4;
    private Vector2[] uv5;
    /// <summary>
    /// Fewer than three points cannot make a triangle, so Generate refuses such outlines and clears
    /// the shared mesh.
    /// </summary>
    public bool isOutlineValid => outline != null && outline.Count >= 3;

    private MeshRenderer _meshRenderer;
    public MeshRenderer meshRenderer => _meshRenderer == null ? _meshRenderer = GetComponent<MeshRenderer>() : _meshRenderer;
    private RenderOrder _renderOrder;
    /// <summary>
    /// Returns the cached RenderOrder, otherwise fetches one from this object, and adds a new one
    /// only if none exists.
    /// </summary>
    public RenderOrder renderOrder => _renderOrder == null ? (_renderOrder = GetComponent<RenderOrder>()) == null ? (_renderOrder = gameObject.AddComponent<RenderOrder>()) : _renderOrder : _renderOrder;

    public bool autoFixOddNegatives;

    private void Awake()
    {
        // The filter is fetched before generating because Generate writes the finished mesh into
        // it.
        meshFilter = GetComponent<MeshFilter>();
        if (generateOnAwake && isOutlineValid) {
            Generate();
        }
    }

    [ContextMenu("Force Regenerate")]
    public bool Generate() {
        if (!isOutlineValid) {
            Debug.LogWarning("Trying to build outline on " + name + ", but it has less than three points", this);
            meshFilter.sharedMesh = null;
            return false;
        }
        // The helper also outputs the default UVs into the uv field, and RefreshData keeps those
        // unless useUvRect overrides them.
        Galnefen.VoHelp2D.ShapeToMesh(outline, out Vector3[] vertices, out Vector3[] normals, out int[] triangles, out uv);
        // Reversing the whole index array also reverses the vertex order inside each triangle,
        // which flips every triangle's winding and so which side faces front.
        System.Array.Reverse(triangles);
        this.vertices = vertices;

        mesh = new Mesh();
        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.triangles = triangles;

        vertCount = vertices.Length;
        // These arrays are allocated once per generation with one entry per vertex, and each
        // RefreshData call reuses them.
        colors = new Color[vertCount];
        uv3 = new Vector2[vertCount];
        uv4 = new Vector2[vertCount];
        uv5 = new Vector2[vertCount];

        RefreshData();
        mesh.RecalculateBounds();
        meshFilter.sharedMesh = mesh;
        meshRenderer.sharedMaterial = material;
        return true;
    }

    /// <summary>
    /// Reuses an existing generator on the object or adds one, then regenerates; the path list is
    /// stored by reference, so later edits to it affect the next Generate.
    /// </summary>
    public static MeshGenerator CreateGenerator(GameObject gameObject, List<Vector2> path, Material material) {
        var generator = gameObject.GetComponent<MeshGenerator>();
        if (generator == null) {
            generator = gameObject.AddComponent<MeshGenerator>();
        }
        generator.outline = path;
        generator.material = material;
        generator.Generate();

        return generator;
    }

    public void RefreshColor() {
        RefreshData();
    }

    public void RefreshData() {
        // There is nothing to fill until Generate has built a mesh.
        if (mesh == null) {
            return;
        }
        if (useUvRect) {
            // Example: origin (1,1), width 2, height 3 and only flipX set gives origin (3,1) and
            // extents (1,4), so the U direction runs right to left.
            Vector2 origin = uvRect.origin + (uvRect.flipX ? Vector2.right * uvRect.width : Vector2.zero) + (uvRect.flipY ? Vector2.up * uvRect.height : Vector2.zero);
            Vector2 extents = uvRect.origin + (uvRect.flipX ? Vector2.zero : Vector2.right * uvRect.width) + (uvRect.flipY ? Vector2.zero : Vector2.up * uvRect.height);
            for (int i = 0; i < vertCount; i++) {
                // Each vertex is rotated about the rect origin by the negated rect rotation before
                // mapping, which lets the UVs follow a rotated rect.
                Vector2 point = Galnefen.VoHelp2D.RotatePointAroundOrigin(mesh.vertices[i], uvRect.origin, -uvRect.rotation);
                uv[i] = Galnefen.VoHelp.Delerp(origin, extents, point);
            }
        }
        mesh.uv = uv;


        // Each optional channel is written only while its toggle is on; switching a toggle off
        // later leaves the data already written on the mesh.
        if (colorVertexes) {
            for (int i = 0; i < vertCount; i++) {
                colors[i] = color;
            }
            mesh.colors = colors;
        }

        if (setUniformUv3) {
            for (int i = 0; i < vertCount; i++) {
                uv3[i] = uniformUv3;
            }
            mesh.uv3 = uv3;
        }

        if (setUniformUv4) {
            for (int i = 0; i < vertCount; i++) {
                uv4[i] = uniformUv4;
            }
            mesh.uv4 = uv4;
        }

        if (setUniformUv5) {
            for (int i = 0; i < vertCount; i++) {
                uv5[i] = uniformUv5;
            }
            mesh.uv5 = uv5;
        }
    }
}
