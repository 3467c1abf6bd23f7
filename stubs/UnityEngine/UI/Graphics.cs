// Stand-in for the Unity engine: UnityEngine.UI graphics (Image, Text) and the raycaster that finds them under a screen point.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;

        // Hit by a ray when enabled, a target, not under a CanvasGroup that lets rays through, and the point inside its rect.
        internal bool Hit(Vector2 screenPoint, Camera eventCamera)
        {
            if (!isActiveAndEnabled || !raycastTarget) return false;
            for (Transform t = transform; t != null; t = t.parent)
                if (t.GetComponents<CanvasGroup>().Any(g => g.enabled && !g.blocksRaycasts)) return false;
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPoint, eventCamera);
        }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float alphaHitTestMinimumThreshold { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        Canvas canvas => GetComponent<Canvas>();
        internal override int sortOrderPriority => canvas.sortingOrder;

        /// <summary>The canvas's graphics under the point, the last drawn (topmost) first; an overlay canvas is in screen pixels.</summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Camera eventCamera = canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
            foreach (Graphic graphic in canvas.GetComponentsInChildren<Graphic>().Reverse())
                if (graphic.Hit(eventData.position, eventCamera))
                    resultAppendList.Add(new RaycastResult { gameObject = graphic.gameObject, module = this, screenPosition = eventData.position });
        }
    }
}
