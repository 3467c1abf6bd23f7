/*
 * Holds one bezier anchor, which is this transform, and up to two handle transforms, and reports
 * their world positions. Both radii are scaled by the smaller of the x and y lossy scale.
 * OnDrawGizmos draws fully transparent spheres 5% larger than the anchor and than each assigned
 * handle.
 */
using UnityEngine;

/// <summary>
/// A Bezier Handler will house all the required transforms for anchors and handles for a bezier curve, to then be sampled by the attached bezier IK.
/// </summary>
namespace BeastBreaker.Animation
{
    [SelectionBase]
    public class BezierEffector : MonoBehaviour
    {
        public float anchorRadius = 200f;
        public Color anchorColor = Color.white;

        public Transform handle1;

        public Transform handle2;

        public float handleRadius = 100f;
        public Color handleColor = Color.white;

        public bool keepHandlesAligned = true;

        public void OnDrawGizmos()
        {
            var handleData = GetHandleData();
            Gizmos.color = Color.clear;

            Gizmos.DrawSphere(handleData.anchorPosition, handleData.anchorRadius * 1.05f);
            // The anchor sphere is always drawn, but a handle sphere is drawn only when that
            // handle is assigned.
            if (handle1 != null)
            {
                Gizmos.DrawSphere(handleData.handle1Position, handleData.handleRadius * 1.05f);
            }
            if (handle2 != null)
            {
                Gizmos.DrawSphere(handleData.handle2Position, handleData.handleRadius * 1.05f);
            }
        }

        public BezierEffectorData GetHandleData()
        {
            // With a lossyScale of (1, 3) this is 1, so both radii keep their set values.
            var scale = Mathf.Min(transform.lossyScale.x, transform.lossyScale.y);

            var anchorPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);

            // An unassigned handle reports Vector3.zero, the world origin, not the anchor
            // position, so a caller must check the handle fields itself to tell the two apart.
            var handle1Pos = this.handle1 == null ? Vector3.zero : new Vector3(this.handle1.position.x, this.handle1.position.y, this.handle1.position.z);

            var handle2Pos = this.handle2 == null ? Vector3.zero : new Vector3(this.handle2.position.x, this.handle2.position.y, this.handle2.position.z);

            return new BezierEffectorData
            {
                anchorPosition = anchorPos,
                anchorRadius = anchorRadius * scale,
                handle1Position = handle1Pos,
                handle2Position = handle2Pos,
                handleRadius = handleRadius * scale,
                scale = scale,
            };
        }
    }
}
