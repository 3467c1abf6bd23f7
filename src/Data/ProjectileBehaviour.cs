using UnityEngine;
using XNode;

namespace BeastBreaker.Data
{
    [CreateAssetMenu(fileName = "NewProjectileBehaviour", menuName = "Beast Breaker/Projectile Behaviour")]
    public class ProjectileBehaviour : ScriptableObject
    {
        public enum BounceMod
        {
            None,
            Add,
            Multiply,
            Set
        }
        
        public BounceMod bounceMod = BounceMod.None;
        /// <summary>
        /// The amount is hidden in the inspector while the mode is None, since it is not applied
        /// then.
        /// </summary>
        [HideIfEnum("bounceMod", "None")]
        public float bounceModAmount = 0;
        public float startSpeed = 5000.0f;
        public float accelSpeed = 10000.0f;
        public float postMovePause = 0.2f;
    }

    [CreateAssetMenu(fileName = "NewZoomBehaviour", menuName = "Beast Breaker/Zoom Behaviour")]
    public class ZoomBehaviour : ScriptableObject
    {
        public float startZoom = 0.0f;
        public float zoomPerStepToScale;
        public float zoomPerStepToCore;
        
        [Header("Impacts")]
        public float zoomPerScaleImpact;
        public float zoomPerCoreImpact;

        [Header("Steps")] 
        public float zoomPerStepNeutral = 0.01f;
        
        [Header("Prediction")]
        public int predictScaleImpactSteps = 1;
        public int predictCoreImpactSteps = 1;
        
        [Header("Tweaks")]
        public float maxZoom = 1.0f;
        
        /// <summary>
        /// The snap values are rates for the zoom and tracking transitions. Zooming in defaults to
        /// faster than zooming out (15 vs 4).
        /// </summary>
        public float zoomSnap = 15.0f;
        
        public float unzoomSnap = 4.0f;
        
        public float trackingSnap = 15.0f;
        
        public float trackingLead = 0.5f;

        public float positionSnap = 5.0f;
    }
}
