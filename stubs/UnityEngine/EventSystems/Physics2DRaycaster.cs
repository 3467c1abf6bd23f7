// Stand-in for the Unity engine: UnityEngine.EventSystems.Physics2DRaycaster, the raycaster on a camera that finds the 2D colliders under a screen point.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(Camera))]
    public class Physics2DRaycaster : BaseRaycaster
    {
        Camera eventCamera => GetComponent<Camera>();

        /// <summary>Below every canvas, so a graphic over a collider is found first.</summary>
        internal override int sortOrderPriority => int.MinValue;

        /// <summary>The colliders on the camera's layers under the point; the orthographic camera looks along z, so the ray meets the 2D world at one point.</summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            foreach (Collider2D collider in Physics2D.OverlapPointAll(eventCamera.ScreenToWorldPoint(eventData.position), eventCamera.cullingMask))
                resultAppendList.Add(new RaycastResult { gameObject = collider.gameObject, screenPosition = eventData.position });
        }
    }
}
