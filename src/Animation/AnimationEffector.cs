/*
 * Describes a draggable point that can have a translation handle, a rotation handle or both, and
 * reports where those handles sit in the world and how big they are. GetHandleData scales every
 * radius and the rotation arm by the smaller of the transform's x and y lossy scale. OnDrawGizmos
 * draws fully transparent spheres 5% larger than each enabled handle.
 */
using UnityEngine;

namespace BeastBreaker.Animation
{
    [SelectionBase]
    public class AnimationEffector : MonoBehaviour
    {
        public bool canBeTranslated = true;
        public float translationHandleRadius = 200;
        public bool canBeRotated = true;
        public float initialRotation = 0;
        public float rotationHandleRadius = 200;
        public float rotationHandleLength = 600;

        public Color color = Color.white;

        public void OnDrawGizmos()
        {
            var handleData = GetHandleData();
            Gizmos.color = Color.clear;
            if (canBeRotated)
            {
                Gizmos.DrawSphere(handleData.rotationHandlePosition, handleData.rotationHandleRadius * 1.05f);
            }
            if (canBeTranslated)
            {
                Gizmos.DrawSphere(handleData.translationHandlePosition, handleData.translationHandleRadius * 1.05f);
            }
        }

        public AnimationEffectorHandleData GetHandleData()
        {
            // Takes the smaller of the x and y world scale, so a lossyScale of (2, 0.5) gives 0.5
            // and a 600 arm becomes 300.
            var scale = Mathf.Min(transform.lossyScale.x, transform.lossyScale.y);
            var itPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            var iePos = new Vector3(rotationHandleLength * scale, 0, 0);
            // The arm lies along local x, turned by the z angle plus initialRotation; a z of 90
            // with initialRotation 0 puts the handle straight above the pivot at (0, 600 * scale).
            iePos = Quaternion.AngleAxis(transform.eulerAngles.z + initialRotation, Vector3.forward) * iePos;
            iePos += itPos;

            return new AnimationEffectorHandleData
            {
                translationHandlePosition = itPos,
                translationHandleRadius = translationHandleRadius * scale,

                rotationHandlePosition = iePos,
                rotationHandleRadius = rotationHandleRadius * scale,
                scale = scale,
            };
        }
    }
}
