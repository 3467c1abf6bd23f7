/*
 * Pans the map camera by pointer drag and plays an intro move. LateUpdate stores the camera
 * position when a pointer press starts and clears it when the press ends. While dragging, it
 * places the camera relative to that stored position. PlayIntroAnimation and MoveTo set the
 * position directly.
 */
using DG.Tweening;
using UnityEngine;
using Galnefen;

namespace BeastBreaker.StsMapPrototype {
    
    public class CameraControls : MonoBehaviour {

        public enum Mode {
            Both,
            XOnly,
            YOnly
        }

        [SerializeField] private float introAnimDuration = 2f;
        [SerializeField] private float introAnimDelay = 1f;
        [SerializeField] private Ease introAnimEase = Ease.InOutQuad;
        [SerializeField] private Mode scrollAxis;
        /// <summary>
        /// Null when no drag is in progress, and the camera only follows a drag while this is set.
        /// </summary>
        private Vector3? startCameraPos;

        private void LateUpdate() {
            GalnefenInput.GenericPointer? pointer = GalnefenInput.I.currentPointer;
            if (pointer != null) {
                if (pointer.Value.isFirstFrame) {
                    startCameraPos = transform.position;
                }
                else if (pointer.Value.isLastFrame) {
                    startCameraPos = null;
                }
                if (pointer.Value.isDragging && startCameraPos != null) {
                    Vector3 startMouseWorld = GalnefenInput.WorldPos(pointer.Value.startScreenPosition, null);
                    Vector3 mouseWorld = GalnefenInput.WorldPos(pointer.Value.screenPosition, null);
                    // The camera moves against the pointer: if the press began at world x 3 and
                    // the pointer is now at x 1, the camera ends 2 units right of its stored
                    // start.
                    Vector3 pos = startCameraPos.Value + (startMouseWorld - mouseWorld);
                    if (scrollAxis == Mode.YOnly) {
                        pos.x = startCameraPos.Value.x;
                    }
                    else if (scrollAxis == Mode.XOnly) {
                        pos.y = startCameraPos.Value.y;
                    }
                    // Depth is always kept from the start position.
                    pos.z = startCameraPos.Value.z;
                    transform.position = pos;
                }
            }
        }

        public void PlayIntroAnimation(Vector2 startPos, TweenCallback callback) {
            MoveTo(startPos);
            // Completes any tween running on the transform before the intro tween starts.
            transform.DOKill(true);
            transform.DOMove(new Vector3(0, 2.5f, transform.position.z), introAnimDuration)
                .SetDelay(introAnimDelay)
                .SetEase(introAnimEase)
                .OnComplete(callback);
        }

        public void MoveTo(Vector2 pos) {
            // x never decreases here: at x 4, MoveTo((2, 7)) gives (4, 7) and keeps z.
            transform.position = new Vector3(
                Mathf.Max(transform.position.x, pos.x),
                pos.y,
                transform.position.z
            );
        }

    }

}
