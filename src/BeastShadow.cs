using BeastBreaker;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Renders a top-down camera view into a screen-sized texture and shows it on this mesh as the
/// fighters' shadow.
/// </summary>
public class BeastShadow : MonoBehaviour
{
    private static readonly int Tint = Shader.PropertyToID("_Tint");

    /// <summary>
    /// This is the camera that will also be viewing the battle from a top-down perspective.
    /// We use this to match the shadow orthographic size to the battle view.
    /// </summary>
    [SerializeField]
    private Camera mainCamera;
    /// <summary>
    /// We create a render texture with a top-down view of the beasts and render it as a shadow.
    /// </summary>
    [SerializeField]
    private Camera shadowCamera;

    /// <summary>
    /// When we have an updated texture, we can render it as a sprite as a shadow.
    /// </summary>
    [SerializeField]
    private MeshRenderer meshRenderer;

    private MaterialPropertyBlock _matBlock;
    /// <summary>
    /// Created on first use, so the color setter works even before Start has run.
    /// </summary>
    public MaterialPropertyBlock matBlock => _matBlock ??= new MaterialPropertyBlock();


    public Color color
    {
        set
        {
            matBlock.SetColor(Tint, value);
            meshRenderer.SetPropertyBlock(matBlock);
        }
    }

    private RenderTexture renderTexture;

    private void Start()
    {
        AllocateRenderTexture();
        FightManager.I.onFightStart += OnFightStart;
        Galnefen.PlatformState.onChangeScreenSize += OnChangeScreenSize;
    }
    private void OnDestroy()
    {
        DeallocateRenderTexture();
        // Checked because the fight manager can already be gone when this object is destroyed.
        if (FightManager.I != null) {
            FightManager.I.onFightStart -= OnFightStart;
        }
        Galnefen.PlatformState.onChangeScreenSize -= OnChangeScreenSize;

    }

    private async Task OnFightStart() {
        UpdateCameraSize();
    }
    
    private void AllocateRenderTexture() {
        // Sized to the screen so shadow pixels line up with the main view. A size change makes a
        // new texture rather than resizing this one.
        renderTexture = new RenderTexture(Screen.width, Screen.height, 32, RenderTextureFormat.ARGB32);
        shadowCamera.targetTexture = renderTexture;
        meshRenderer.material.SetTexture("_MainTex", renderTexture);
    }
    private void DeallocateRenderTexture() {
        renderTexture.Release();
        renderTexture = null;
        if (shadowCamera != null) { shadowCamera.targetTexture = null; }
    }

    private void UpdateCameraSize()
    {
        float orthoSize = mainCamera.orthographicSize;
        shadowCamera.orthographicSize = orthoSize;

        //scale mesh to match camera aspect ratio
        float aspectRatio = (float)Screen.width / Screen.height;
        // Scales the mesh to the camera's view in world units. An orthographic size of 5 at 16:9
        // gives about 17.78 by 10.
        transform.localScale = new Vector3(orthoSize * 2 * aspectRatio, orthoSize * 2, 1);
    }
    
    private void OnChangeScreenSize() {
        // The old texture is released and unhooked first. The new one is then set on both camera
        // and material, and the mesh is rescaled to the new aspect.
        DeallocateRenderTexture();
        AllocateRenderTexture();
        UpdateCameraSize();
    }
}
