/*
 * Frames a rect with an orthographic camera. It moves the camera dist units back along z and
 * offsetY up from the rect's centre, then sizes the view to fit the padded height or width,
 * whichever needs more.
 */
using Galnefen;
using Galnefen.Attributes;

using UnityEngine;

namespace BeastBreaker.Roguelike.RogueMovement
{
    public class GridCameraController : MonoBehaviour
    {
        [Cached]
        public Camera camera;

        public float dist = 20;

        public void ShowRect(Rect rect, float buffer = 0, float offsetY = 0)
        {
            transform.position = (Vector3)rect.center - (Vector3.forward * dist) + Vector3.up * offsetY;

            // Example: a 10 by 6 rect with buffer 2 and aspect 16:9 gives heightFit 4 and widthFit
            // about 3.38, so the size is 4.
            var heightFit = (rect.height + buffer) * 0.5f;
            var widthFit = ((rect.width + buffer) * 0.5f) / camera.aspect;

            camera.orthographicSize = Mathf.Max(heightFit, widthFit);
        }
    }
}
