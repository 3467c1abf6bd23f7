/*
 * Singleton world camera that converts between screen, viewport and world positions, with a 2D
 * position setter that keeps the camera's z.
 */
using DG.Tweening;
using UnityEngine;
using Galnefen;
using Galnefen.FX;

namespace BeastBreaker
{
    public class WorldCamera : VoSingleton<WorldCamera>
    {
        #region Inspector
        
        [Header("Pointers")]
        public Camera camera;
        public ShakeController shaker;

        #endregion
        
        /// <summary>
        /// Used as the depth for ScreenToWorldPoint: a camera at z = -10 gives 10, which for a
        /// camera facing +z maps screen points onto the z = 0 plane.
        /// </summary>
        public float cameraDist => -transform.position.z;
        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        public Vector3 GetWorldPos(Vector2 screenPos)
        {
            return camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, cameraDist));
        }
        
        public Vector2 GetScreenPos(Vector3 worldPos)
        {
            return camera.WorldToScreenPoint(worldPos);
        }

        public Vector2 GetViewportPos(Vector3 worldPos)
        {
            return camera.WorldToViewportPoint(worldPos);
        }
    }
}
