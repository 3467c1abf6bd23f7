// Stand-in for the Unity engine: Camera (an orthographic projection from its transform, size and the screen), Canvas, CanvasGroup and RectTransformUtility.
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera, else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                Camera[] cameras = FindObjectsOfType<Camera>();
                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
            }
        }

        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        // Viewport (0..1 across the view, z = distance in front of the camera) to world and back.
        public Vector3 ViewportToWorldPoint(Vector3 v) =>
            transform.position + transform.rotation * new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, v.z);

        public Vector3 WorldToViewportPoint(Vector3 world)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
            return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / pixelWidth, s.y / pixelHeight, s.z));

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 v = WorldToViewportPoint(world);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
    }

    /// <summary>Only copied from canvas to canvas by src/.</summary>
    public enum AdditionalCanvasShaderChannels { None = 0 }

    public sealed class Canvas : Behaviour
    {
        int layerId;

        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public bool overrideSorting { get; set; }
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
        public string sortingLayerName { get => SortingLayer.IDToName(layerId); set => layerId = SortingLayer.NameToID(value); }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Where the screen point falls on the rectangle's plane, in its local space. Without a camera (an overlay canvas)
        /// world units are screen pixels. False when the view runs parallel to the plane.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 origin = cam == null ? new Vector3(screenPoint.x, screenPoint.y, 0f) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            Vector3 direction = cam == null ? Vector3.forward : cam.transform.forward;
            Vector3 normal = rect.forward;
            float along = Vector3.Dot(direction, normal);
            if (Mathf.Abs(along) < 1e-6f) return false;
            Vector3 hit = origin + direction * (Vector3.Dot(rect.position - origin, normal) / along);
            localPoint = rect.InverseTransformPoint(hit);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 p)) return false;
            Rect r = rect.rect;
            return p.x >= r.x && p.x <= r.x + r.width && p.y >= r.y && p.y <= r.y + r.height;
        }
    }
}
