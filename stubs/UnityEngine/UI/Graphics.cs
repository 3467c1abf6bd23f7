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
        public Material material { get; set; }
        public RectTransform rectTransform => transform as RectTransform;

        // Hit by a ray when enabled, not under a CanvasGroup that lets rays through, and the point inside its rect.
        internal bool Hit(Vector2 screenPoint)
        {
            if (!isActiveAndEnabled) return false;
            for (Transform t = transform; t != null; t = t.parent)
                if (t.GetComponents<CanvasGroup>().Any(g => g.enabled && !g.blocksRaycasts)) return false;
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPoint, null);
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

        /// <summary>The canvas's graphics under the point, the last drawn (topmost) first; canvases are overlays, in screen pixels.</summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            foreach (Graphic graphic in canvas.GetComponentsInChildren<Graphic>().Reverse())
                if (graphic.Hit(eventData.position))
                    resultAppendList.Add(new RaycastResult { gameObject = graphic.gameObject, screenPosition = eventData.position });
        }
    }
}
