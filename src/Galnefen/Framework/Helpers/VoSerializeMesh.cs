/// <summary>
/// A VoMesh whose mesh is the one kept (serialized) on its MeshFilter instead of one rebuilt from
/// nothing: rebuilding picks the filter's current mesh up, and SaveMesh records an edited shared
/// mesh as the mesh to keep.
/// </summary>
public class VoSerializeMesh : VoMesh
{
    public override void Awake()
    {
        base.Awake();
        mesh = meshFilter.sharedMesh;
    }

    protected override void RebuildMesh()
    {
        mesh = meshFilter.sharedMesh;
        pendingMeshChange = false;
    }

    /// <summary>Keeps the filter's current shared mesh as this object's mesh.</summary>
    public void SaveMesh()
    {
        mesh = meshFilter.sharedMesh;
    }
}
