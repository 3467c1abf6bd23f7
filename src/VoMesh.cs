using System.Collections;
using UnityEngine;

/// <summary>
/// base for a flavor of mesh generator handling rebuilding and dirty tracking
/// </summary>
[ExecuteAlways]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class VoMesh : MonoBehaviour
{
    protected Mesh mesh;
    public MeshRenderer meshRenderer { get; protected set; }
    public MeshFilter meshFilter { get; protected set; }

    private RectTransform useRect;
    protected bool hasRectTransform {
        get {
            return _hasRectTransform;
        }
        set {
            if (value) {
                useRect = GetComponent<RectTransform>();
            }
            _hasRectTransform = value;
        }
    }
    private bool _hasRectTransform;

    /// <summary>
    /// Both start true so the first LateUpdate builds the mesh and the colors.
    /// </summary>
    protected bool pendingMeshChange = true;
    protected bool pendingColorChange = true;

    /// <summary>
    /// auto disable sets enabled = false on late update
    /// disabling enabling frequently can be expensive, but this is useful in edit mode to prevent over-repeat updates
    /// </summary>
    protected bool autoDisable = true;

    public virtual void Awake() {
        meshRenderer = GetComponent<MeshRenderer>();
        meshFilter = GetComponent<MeshFilter>();
    }

    public virtual void OnEnable() {
        // Builds only when no mesh is assigned, so re-enabling keeps an existing mesh.
        if (meshFilter.sharedMesh == null) {
            RebuildMesh();
        }
    }

    protected void RegisterMeshChange() {
        pendingMeshChange = true;
        // Enabling again is what makes LateUpdate run after auto-disable.
        enabled = true;
    }

    protected void RegisterColorChange() {
        pendingColorChange = true;
        enabled = true;
    }

    void OnValidate() {
        // Edit mode only. Inactive objects are skipped because a coroutine can't start on them;
        // disabled components are skipped unless auto-disable turned them off.
        if (Application.isPlaying) {
            return;
        }
        if (!enabled && !autoDisable){ 
            return;
        }
        if (!gameObject.activeInHierarchy) {
            return;
        }

        // Deferred a frame because OnValidate runs while values are being applied, where
        // destroying or replacing meshes is restricted.
        StartCoroutine(ForceUpdateCo());
    }

    IEnumerator ForceUpdateCo() {
        yield return null;
        ForceUpdate();
    }

    [ContextMenu("Force Update")]
    public void ForceUpdate() {
        RegisterMeshChange();
        RegisterColorChange();
        enabled = true;
        // Runs the rebuild now instead of waiting for the next frame.
        LateUpdate();
    }

    void LateUpdate() {
        if (pendingMeshChange) {
            RebuildMesh();
        }

        if (pendingColorChange) {
            RebuildColors();
        }

        if (autoDisable) {
            enabled = false;
        }
    }

    protected virtual void RebuildMesh() {
        if(meshFilter.sharedMesh) {
            // Both the assigned mesh and the held one are destroyed before a new one is made, so
            // rebuilds don't pile up meshes.
            DestroyImmediate(meshFilter.sharedMesh);
        }
        if (mesh) {
            DestroyImmediate(mesh);
        }
        mesh = new Mesh();

        pendingMeshChange = false;
    }

    protected void UseMesh(Mesh mesh) {
        meshFilter.sharedMesh = mesh;
        // Passing false keeps a CPU-side copy, so the mesh can still be read or edited afterwards.
        mesh.UploadMeshData(false);
    }

    /// <summary>
    /// The base only clears the flag.
    /// </summary>
    public virtual void RebuildColors() { 
        pendingColorChange = false;
    }
}
